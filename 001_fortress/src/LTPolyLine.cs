/*
 * Component holding an ordered point array and an isLoop flag.
 */
using UnityEngine;

public class LTPolyLine : MonoBehaviour {
    public bool isLoop;
    public Vector3[] positions = new Vector3[0];
}
