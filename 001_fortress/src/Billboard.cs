/*
 * Each frame, the object is rotated to the camera's rotation combined with its starting local
 * rotation. It uses the assigned camera, or else Camera.current, and skips frames when neither
 * exists.
 */
using UnityEngine;

public class Billboard : MonoBehaviour {

	public Camera camera;
	Quaternion direction = new Quaternion();
	
	void Start() {
		
		direction.x = transform.localRotation.x;
		direction.y = transform.localRotation.y;
		direction.z = transform.localRotation.z;
		direction.w = transform.localRotation.w;
		
	}
	
	void Update() {
		
		Camera cam = null;
		
		if (camera != null) {
			
			cam = camera;
			
		} else {
			
			cam = Camera.current;
			
			if (!cam) {
				
				return;
				
			}
		}
		
		transform.rotation = cam.transform.rotation * direction;
		
	}
		
}
