/*
 * Creates one instance of prefab as a child of this object the first time it is needed, either in
 * Start or through the clonedObject getter. Without a prefab nothing is created and the getter
 * returns null.
 */
using System;
using UnityEngine;

[Serializable]
public class WorldLevel : MonoBehaviour
{
    public GameObject prefab;

    private GameObject cloned;

    public virtual GameObject clonedObject
    {
        get
        {
            WorldLevel _worldLevel = this;
            if (cloned == null)
            {
                _worldLevel.clonePrefab();


            }

            return cloned;
        }
    }

    private void clonePrefab()
    {
        if (prefab)
        {
            cloned = (GameObject)(UnityEngine.Object.Instantiate(prefab));
            if (cloned)
            {
                cloned.transform.parent = transform;
                // The prefab's world position and rotation become the clone's local ones, so the
                // clone is placed relative to this object.
                cloned.transform.localPosition = prefab.transform.position;
                cloned.transform.localRotation = prefab.transform.rotation;


            }


        }
    }

    public virtual void Start()
    {
        WorldLevel _worldLevel = this;
        if (cloned == null)
        {
            _worldLevel.clonePrefab();

        }

    }

    public virtual void EnableRender(bool enable)
    {
        // Toggles this object's own renderer, not the clone's.
        renderer.enabled = enable;
    }
}
