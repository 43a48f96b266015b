/*
 * Clones an optional prefab as a child of this object during Awake, then fires listeners that can
 * read clonedObject. If no prefab is set, the listeners still fire and clonedObject stays null.
 */
using System.Collections.Generic;
using UnityEngine;

public class NGUIAutoClonePrefab : MonoBehaviour
{
    [SerializeField]
    protected GameObject prefabsToClone;

    public List<EventDelegate> onPrefabCloned = new List<EventDelegate>();

    public GameObject clonedObject { get; private set; }

    private void Awake()
    {
        if (prefabsToClone != null)
        {
            clonedObject = NGUITools.AddChild(gameObject, prefabsToClone);
        }

        EventDelegate.Execute(onPrefabCloned);
    }
}
