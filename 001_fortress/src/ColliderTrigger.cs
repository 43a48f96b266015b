/*
 * Tracks whether one chosen object is inside this object's collider. Awake switches the collider
 * to trigger mode, and the enter and exit events set and clear collided.
 */
using UnityEngine;
public class ColliderTrigger: MonoBehaviour
{
	public GameObject targetObject;
    private void Awake()
    {
        Collider co = GetComponent<Collider>();
        if (co == null)
        {
            // Without a collider no trigger events can arrive, so the component turns itself off.
            this.enabled = false;
            return;
        }
        co.isTrigger = true;
    }
    public bool collided { get; private set; }
    private void OnTriggerEnter(Collider co)
    {
        if (co.gameObject == targetObject)
        {
            collided = true;
        }
    }

    private void OnTriggerExit(Collider co)
    {
        if (co.gameObject == targetObject)
        {
            collided = false;
        }
    }
}
