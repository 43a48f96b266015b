/*
 * Drifts a fixed pool of cloud objects across a rectangle laid over the world's x and z axes. init
 * must run before Update, because Update indexes the clouds and timers without checking them;
 * setRange then supplies the rectangle. Each frame Update moves every visible cloud by one shared
 * velocity. A cloud that leaves the rectangle is hidden by resetCloud and placed on an edge, then
 * shown again after a random 5 to 30 second wait that only counts down while the manager is
 * enabled.
 */
using UnityEngine;
using UnityScript.Lang;

[System.Serializable]
public class CloudMgr{
    /// <summary>
    /// Must be assigned before init, which clones it once per slot and gives each clone the cloud
    /// texture loaded through TextureMgr.
    /// </summary>
    public GameObject cloudPrefab;

	/// <summary>
	/// Sizes both clouds and activeTime, and bounds every loop in this class.
	/// </summary>
	[System.NonSerialized]
	static int MAX_CLOUD_CNT = 3;
	/// <summary>
	/// The speed limits are per-frame steps, since Update adds cloudSpeed once per frame without
	/// scaling by deltaTime; for example 0.01 at 60 frames per second moves a cloud 0.6 units each
	/// second.
	/// </summary>
	[System.NonSerialized]
	static float MIN_SPEED = 0.005f;
	[System.NonSerialized]
	static float MAX_SPEED = 0.013f;
	
    private Array clouds;
	private float[] activeTime;
	private Rect range;
	/// <summary>
	/// x is the per-frame step along world x and y is the step along world z; all clouds share it,
	/// so they drift together.
	/// </summary>
	private Vector2 cloudSpeed;
	/// <summary>
	/// Set only by setEnable; while false, hidden clouds stop counting down and stay hidden.
	/// </summary>
	private bool active;
	
	public virtual void Update (){
		Transform cloudTrans = null;
		for (int i = 0; i < MAX_CLOUD_CNT; ++i){
			if(clouds[i] != null){
				if((clouds[i] as GameObject).active){
					cloudTrans = (clouds[i] as GameObject).transform;
					Vector3 pos = cloudTrans.position;
					pos.x = cloudTrans.position.x + cloudSpeed.x;
					cloudTrans.position = pos;
					pos = cloudTrans.position;
					pos.z = cloudTrans.position.z + cloudSpeed.y;
					cloudTrans.position = pos;
					// The comparisons are strict, so a cloud that randPos places exactly on an
					// edge is not reset on its first frame.
					if(cloudTrans.position.x < range.xMin || cloudTrans.position.x > range.xMax || cloudTrans.position.z < range.yMin || cloudTrans.position.z > range.yMax)
						resetCloud(i);
				}else if (active == true && activeTime[i] != 0){
					activeTime[i] -= Time.deltaTime;
					if(activeTime[i]<=0){
						(clouds[i] as GameObject).SetActiveRecursively(true);
					}
				}
			}
		}
	}
	
	public virtual void init () {
		clouds = new Array(new float[MAX_CLOUD_CNT]);
		activeTime = (float[])new Array(MAX_CLOUD_CNT).ToBuiltin(typeof(float));
		// Random.Range with int bounds returns 1 to 99, so the odd values (50 of them) pick -1 and
		// the even ones (49) pick +1 for each axis.
		int x = Random.Range(1, 100)%2 != 0 ? -1 : 1;
		int y = Random.Range(1, 100)%2 != 0 ? -1 : 1;
		cloudSpeed = new Vector2(x * Random.Range(MIN_SPEED, MAX_SPEED), y * Random.Range(MIN_SPEED, MAX_SPEED));
		for (int i = 0; i < MAX_CLOUD_CNT; ++ i){
			clouds[i] = Object.Instantiate(cloudPrefab) as GameObject;
            (clouds[i] as GameObject).renderer.material.mainTexture = TextureMgr.instance().LoadTexture("Textures/UI/effect/cloud") as Texture;
            // resetCloud hides each new clone and starts its timer, so no cloud is visible until
            // its first 5 to 30 second wait ends.
            resetCloud(i);
		}
	}
	
	public virtual void reset () {
		int x = Random.Range(1, 100)%2 != 0 ? -1 : 1;
		int y = Random.Range(1, 100)%2 != 0 ? -1 : 1;
		cloudSpeed.x = x * Random.Range(MIN_SPEED, MAX_SPEED);
		cloudSpeed.y = y * Random.Range(MIN_SPEED, MAX_SPEED);
	}
	
	public virtual void setRange (Rect newWorldRange){
		range = newWorldRange;
		// Pads each side by 2 units, so Rect(0, 0, 100, 100) becomes x from -2 to 102 and z from
		// -2 to 102.
		range.xMin -= 2;
		range.xMax += 2;
		range.yMin -= 2;
		range.yMax += 2;
		for (int i = 0; i < MAX_CLOUD_CNT; ++i){
			// Only hidden clouds are moved into the new rectangle; visible ones keep their path
			// and reset when they cross its padded edge.
			if(clouds[i] != null && !(clouds[i] as GameObject).active)
				randPos(clouds[i] as GameObject);
		}
	}
	
	public virtual bool isEnabled (){
		return active;
	}
	
	public virtual void setEnable (bool e){
		// Only the renderers of visible clouds change; hidden clouds keep their renderer state,
		// and with active false their countdown in Update stops.
		active = e;
		for (int i = 0; i < MAX_CLOUD_CNT; ++i){
			if(clouds[i] != null && (clouds[i] as GameObject).active)
				(clouds[i] as GameObject).renderer.enabled = active;
		}
	}
		
	private void resetCloud (int i){
		// The timer is set before the cloud is hidden, so the next Update finds it inactive with a
		// nonzero wait and starts counting down.
		activeTime[i] = Random.Range(5.0f, 30.0f);
		(clouds[i] as GameObject).SetActiveRecursively(false);
		// Width and depth are drawn independently from 250 to 300, and the rotation below gives a
		// random heading with up to 30 degrees of tilt on the other two axes, so clouds differ in
		// shape.
		float cloudSizeX = Random.Range(250.0f,300.0f);
		Vector3 scale = (clouds[i] as GameObject).transform.localScale;
		scale.x = cloudSizeX;
		(clouds[i] as GameObject).transform.localScale = scale;
		float cloudSizeZ = Random.Range(250.0f,300.0f);
		scale = (clouds[i] as GameObject).transform.localScale;
		scale.z = cloudSizeZ;
		(clouds[i] as GameObject).transform.localScale = scale;
		(clouds[i] as GameObject).transform.localRotation = Quaternion.identity;
		(clouds[i] as GameObject).transform.Rotate(Random.Range(-30.0f, 30.0f), Random.Range(0.0f, 359.0f), Random.Range(-30.0f, 30.0f));
		randPos(clouds[i] as GameObject);
	}

	private void randPos (GameObject cloud){
		// About one placement in three starts on an x edge. That edge is the one the cloud will
		// move away from: a negative speed.x such as -0.01 starts it at range.xMax, drifting
		// toward xMin. The other placements start on a z edge.
		if(Time.frameCount %3 == 0){
			float cPosX = cloudSpeed.x <= 0 ? range.xMax : range.xMin;
			Vector3 pos = cloud.transform.position;
			pos.x = cPosX;
			cloud.transform.position = pos;
			float cPosZ = Random.Range(range.yMin, range.yMax);
			pos = cloud.transform.position;
			pos.z = cPosZ;
			cloud.transform.position = pos;
		}else {
			float cPosX2 = Random.Range(range.xMin, range.xMax);
			Vector3 pos2 = cloud.transform.position;
			pos2.x = cPosX2;
			cloud.transform.position = pos2;
			// As on the x edge, a speed of zero or below starts the cloud at yMax so it travels
			// toward yMin.
			float cPosZ2 = cloudSpeed.y <= 0 ? range.yMax : range.yMin;
			pos2 = cloud.transform.position;
			pos2.z = cPosZ2;
			cloud.transform.position = pos2;
		}
	}
}
