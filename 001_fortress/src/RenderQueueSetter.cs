/*
 * Once at Start, sets the render queue of every material on this object's renderer, or on every
 * renderer in the object and its children, to one value.
 */
using UnityEngine;

public class RenderQueueSetter : MonoBehaviour {
	public bool setSelf = false;
	/// <summary>
	/// 3000 is Unity's default Transparent queue.
	/// </summary>
	public int renderQueue = 3000;
	
	 // Use this for initialization
	 void Start () {
         Renderer[] renderers = new Renderer[0];

         if (setSelf)
         {
             Renderer r = GetComponent<Renderer>();
             if (r != null)
             {
                 renderers = new Renderer[] { r };
             }
         }
         else   // 一次设置所有子物件的所有Renderer
         {
             renderers = GetComponentsInChildren<Renderer>();
         }

         foreach (Renderer renderer in renderers)
         {
             if (renderer == null) continue;

             // Reading material and materials gives this renderer its own copies, so other objects
             // sharing the material asset keep their queue.
             renderer.material.renderQueue = renderQueue;
             for (int i = 0; i < renderer.materials.Length; ++i)
             {
                 renderer.materials[i].renderQueue = renderQueue;
             }
         }
	}
}
