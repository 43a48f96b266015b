/*
 * Moves the object around a small ellipse centred on its starting position, tilted by a fixed
 * slope, and rocks its z rotation back and forth once per loop. Start records the centre and
 * starts a coroutine that runs every frame. The coroutine advances a phase by deltaTime times
 * waveSpeed and wraps it to 0–2π, then derives both the offset and the swing angle from that
 * phase.
 */
using UnityEngine;
using System.Collections;

public class WaveMotionAnimator : MonoBehaviour {
	Transform trans;
	float centerX;
	float centerY;
	
	public float waveMajor = 0.017f; //离中心点的x轴 长度
	public float waveMinor = 0.017f; //离中心点的y轴 长度
	public float waveSpeed = 1.0f;
	public float swingStartDegree = -1.5f; //最左侧 旋转 左右摆动
	public float swingEndDegree = 1.5f; //最右侧 旋转 左右摆动
	private readonly float SLOPE_DEGREE = 26.565f;
	
	
	void Start () {
		trans = transform;
		centerX = trans.position.x;
		centerY = trans.position.y;
		StartCoroutine(WaveMotion());
	}
	
	IEnumerator WaveMotion()
	{
		float time = 0.0f;
		while(true)
		{
			time += Time.deltaTime*waveSpeed;
			// Wrapping keeps the phase inside one cycle, so the Lerp factors below stay between 0
			// and 1.
			time %= Mathf.PI*2;
			
			//位置 
			float x = waveMajor * Mathf.Cos(time);
			float y = waveMinor * Mathf.Sin(time);
			// Tilts the ellipse clockwise by SLOPE_DEGREE around the recorded centre.
			Vector2 newPoint = Rotate(x, y ,-SLOPE_DEGREE * Mathf.Deg2Rad);
			trans.SetXY( newPoint.x + centerX , newPoint.y + centerY);
			
			//角度
			float swingAngle;
			// The first half-cycle swings from start to end, and the second swings back. With the
			// defaults, time π/2 gives factor 0.5 and angle 0.
			if(time < Mathf.PI)
			{
				swingAngle = Mathf.Lerp(swingStartDegree , swingEndDegree , time/Mathf.PI);
			}
			else
			{
				swingAngle = Mathf.Lerp(swingEndDegree , swingStartDegree, (time - Mathf.PI)/Mathf.PI );
			}
			// Sets the rotation absolutely, so any x or y rotation on the object is reset to zero
			// each frame.
			trans.eulerAngles = new Vector3(0.0f , 0.0f, swingAngle);
			yield return null;
		}
		
	}
	
	Vector2 Rotate(float x,float y,float angle)
	{
		float sinAngle = Mathf.Sin(angle);
		float cosAngle = Mathf.Cos(angle);
		float tempX = x*cosAngle-y*sinAngle;
		float tempY = x*sinAngle+y*cosAngle;
		return new Vector2(tempX, tempY);
	}
}
