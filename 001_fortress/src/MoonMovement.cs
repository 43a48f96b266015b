/*
 * Turns the main light about the vertical axis to follow a progress value. UpdateMove maps
 * progress 0 to 1 onto a yaw of 200 to 359 degrees, so 0.5 gives 279.5; it clamps values above 1
 * and keeps the last angle for negative input.
 */
using UnityEngine;

public class MoonMovement : MonoBehaviour {
	public Light mainLight;
	float m_angle = 210;
	float totalAngle = 359f;
	float baseAngle = 200;
	
	public void Init(){
		m_angle = baseAngle;
		mainLight.transform.localRotation = Quaternion.Euler(0,-160+m_angle,0);
	}
	
	
	void UpdatePersent(float completeProcess){
		m_angle = totalAngle * completeProcess;
	}
	
	public void UpdateMove(float completeProcess){
		if(completeProcess>=0)
		{
			if(completeProcess>1f)
				m_angle =totalAngle;
			else
			    m_angle = baseAngle+(totalAngle-baseAngle)*completeProcess;
		}
		if(m_angle <= totalAngle){
			mainLight.transform.rotation = Quaternion.identity;
			mainLight.transform.RotateAround(mainLight.transform.position,Vector3.up,m_angle);
		}
	}
	
}
