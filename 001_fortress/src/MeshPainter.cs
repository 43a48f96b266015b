/*
 * Draws a mesh immediately with pass 0 of its material at rect's corner and z -1, only when
 * visible, IsPaint passes and Camera.current exists; it always returns -1.
 */
using System;
using UnityEngine;


[System.Serializable]
public class MeshPainter:SimpleUIObj{
	public Material meshMat;
	public Mesh mesh;
	public Vector3 scale=Vector3.one;
	
	public override int Draw()
	{
		if(visible && IsPaint())
		{
			//界面相机
			

			Camera addCamera=Camera.current;
			
			if(addCamera!=null)
			{
				meshMat.SetPass(0);
				Matrix4x4 buttonMatrix;
				 buttonMatrix=new Matrix4x4();
				// The scale is divided by the real screen size and multiplied by the reference
				// size: if SCREEN_WIDTH were 640, a 1280-pixel-wide screen would halve x.
				Vector3 appScale=new Vector3(scale.x/Screen.width *UIConstants.SCREEN_WIDTH,scale.y/Screen.height *UIConstants.SCREEN_HEIGHT,scale.z);
				buttonMatrix.SetTRS(new Vector3(rect.x,rect.y,-1),Quaternion.identity,appScale);
				
		
				Graphics.DrawMeshNow(mesh,addCamera.transform.localToWorldMatrix*buttonMatrix*GUI.matrix);
			}
			
			
			
		}
		
		return -1;
	}
	
	
	
}
