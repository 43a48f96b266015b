/*
 * Moves one flock member in 2D. Each frame it adds an externally set force to its velocity, clamps
 * the speed, moves along that velocity and turns to face it. It also switches between a fly and a
 * glide animation on timers. Init must run first to set the speed limits and the first fly time;
 * until then both limits are zero.
 */
using UnityEngine;

namespace fortress.Animation
{
	public class FlockBehaviour : MonoBehaviour
	{
		private UnityEngine.Animation _cachedAni;
		
		[System.NonSerialized]
		public Vector2 velocity;
		
		[System.NonSerialized]
		public Vector2 force;
		
		private Transform _cachedTransform;
	
		private float _flyTime;
		private float _glideTime;
		private float _time;
		private float _maxFlySpeed;
		private float _minFlySpeed;
		private float _minFlyTime = 8f;
		private float _maxFlyTime = 20f;
		
		public bool isFly = true;
		
		public void Init(float minSpeed,float maxSpeed,float minFlyTime,float maxFlyTime)
		{
			_minFlySpeed = minSpeed;
			_maxFlySpeed = maxSpeed;
			_minFlyTime = minFlyTime;
			_maxFlyTime = maxFlyTime;
			NextFlyTime();
		}
		
		private void NextFlyTime()
		{
			_flyTime = Random.Range(_minFlyTime,_maxFlyTime);
			// Glide lasts one seventh of the fly time, for example a 14 s flight gives a 2 s
			// glide.
			_glideTime = _flyTime/7f;
		}
		
		void Start()
		{
			_cachedAni = this.GetComponentInChildren<UnityEngine.Animation>();
			// At a playback speed of 0.01 the glide clip barely moves and holds a near-static
			// pose.
			_cachedAni["glide"].speed = 0.01f;
		}

		public Vector2 position
		{
			get {
				return _cachedTransform.position;
			}
		}

		public float x
		{
			get {
				return _cachedTransform.position.x;
			}
		}
		
		public float y
		{
			get {
				return _cachedTransform.position.y;
			}
		}
		
		public float DistanceFrom (FlockBehaviour other)
		{
			return Vector2.Distance(other._cachedTransform.position, _cachedTransform.position);
		}

		void Awake ()
		{
			_cachedTransform = this.transform;
		}

		void Update ()
		{
			velocity += force*Time.deltaTime;
			
			float m = velocity.magnitude;
			// The speed is kept between the limits while the direction is kept. For example,
			// velocity (0.3,0.4) has magnitude 0.5, and with a maximum of 0.2 it becomes
			// (0.12,0.16).
			if(m>_maxFlySpeed)
			{
				velocity.Normalize();
				velocity = velocity * _maxFlySpeed;
			}
			else if(m<_minFlySpeed)
			{
				velocity.Normalize();
				velocity = velocity * _minFlySpeed;
			}
			
			_time+=Time.deltaTime;
			
			_cachedTransform.localPosition += new Vector3(velocity.x,velocity.y,0) * Time.deltaTime;
			// Converts the heading from radians to degrees so the Z rotation points along the
			// velocity.
			float angle = Mathf.Atan2(velocity.y,velocity.x) * 57.29578f;
			
			_cachedTransform.localEulerAngles = new Vector3(0,0,angle);
			
			// Only one phase change can happen per frame, and the timer restarts at zero on each
			// switch.
			if(isFly)
			{
				if(_time > _flyTime)
				{
					_time = 0f;
					isFly = false;
					_cachedAni.Play("glide");
				}
			}
			else
			{
				if(_time > _glideTime)
				{
					_time = 0f;
					isFly = true;
					NextFlyTime();
					_cachedAni.Play("fly");
				}
			}
		}
	}
}
