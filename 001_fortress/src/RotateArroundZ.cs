using UnityEngine;

/// <summary>
/// Turns its object around the local z axis at speed degrees per second while started. Reset puts
/// back the rotation the object had when this woke.
/// </summary>
public class RotateArroundZ : MonoBehaviour {
    public float speed = 90f;
    public bool rotateOnStart;

    private bool rotating;
    private Quaternion originRotation;

    void Awake() {
        originRotation = transform.localRotation;
        rotating = rotateOnStart;
    }

    void Update() {
        if (rotating) {
            transform.Rotate(0f, 0f, speed * Time.deltaTime);
        }
    }

    public void StartRotate() {
        rotating = true;
    }

    public void StopRotate() {
        rotating = false;
    }

    public void Reset() {
        transform.localRotation = originRotation;
    }
}
