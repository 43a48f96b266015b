/*
 * Turns this object about its X and/or Y axis to follow a target, layered on the rotation it had
 * at Start. The target comes from the inspector or, failing that, a scene lookup by name. Rotation
 * is recomputed only when the target has moved, using the direction from the target toward this
 * object.
 */
using UnityEngine;

public class RotateByLookAt : MonoBehaviour {
	public GameObject lookTarget;
	public string lookTargetName;
	
	public bool rotateX = true;
	public bool rotateY;
	
	private Quaternion defaultRotation;
	private Vector3 lastTargetPosition;
	
	// Use this for initialization
	private void Start () {
		
		if(lookTarget == null)
			lookTarget = GameObject.Find(lookTargetName);
		
		defaultRotation = transform.rotation;
	}
	
	// Update is called once per frame
	private void Update () {
		
		if(rotateX || rotateY)
		{
			//look at target
			if(lookTarget != null && lookTarget.transform.position != lastTargetPosition)
			{
				lastTargetPosition = lookTarget.transform.position;
				
				// Unchosen axes are zeroed before the result is multiplied onto the starting
				// rotation, so Z is never turned.
				var newRotation = Quaternion.LookRotation(transform.position - lastTargetPosition);
				
				var rotX = rotateX ? newRotation.eulerAngles.x : 0;
				var rotY = rotateY ? newRotation.eulerAngles.y : 0;
				var rotZ = 0;
				
				Quaternion lookAt = Quaternion.Euler(rotX,rotY, rotZ);
				transform.rotation = lookAt * defaultRotation;
			}
		}
		
	}
	
}
