/*
 * Steers a list of flock members within a rectangle. Awake gives every member the same starting
 * velocity and the same speed and time limits through Init. After that, about once per second,
 * Update sets each member's force to a weighted sum of five steering terms. Each member then adds
 * that force to its own velocity every frame. Neighbours are the other members closer than
 * NEIGHBOR_DISTANCE.
 */
using UnityEngine;
using System.Collections.Generic;

namespace fortress.Animation 
{
	public class FlockGroup : MonoBehaviour
	{
	  
		/// <summary>
		/// Members outside this rectangle get a unit push back toward it.
		/// </summary>
		public Rect bound;
		
		private float updateForceTimer;
		private const float NEIGHBOR_DISTANCE = 3.0f;
		private const float UPDATE_FORCE_INTERVAL = 1.0f;
	
		[SerializeField]
		private List<FlockBehaviour> agentArray = new List<FlockBehaviour>();
	
		[SerializeField]
		private float flySpeed = 0.2f;
		
		[SerializeField]
		private float minFlySpeed = 0.1f;
		
		[SerializeField]
		private Vector2 initDir = new Vector2(1f,0f);
		
		public float alignmentWeight = 0.1f;
		
		public float cohesionWeight = 0.1f;
		
		public float separationWeight = 0.1f;
		
		public float separationDistance = 0.5f;
		
		public float stopWeight = 1.0f;
		
		public float backWeight = 0.5f;
		
		public float minFlyTime = 10f;
		
		public float maxFlyTime = 20f;
		
		Vector2 force = Vector2.zero;
		
		// Use this for initialization
		void Awake () {
			initDir.Normalize();
			for (int count=0;count<agentArray.Count;++count)
			{
				// The velocity is set before Init, and flySpeed serves as both the starting speed
				// and the maximum speed.
				agentArray[count].velocity = initDir * flySpeed;
				agentArray[count].Init(minFlySpeed,flySpeed,minFlyTime,maxFlyTime);
			}
		}
	
		// Update is called once per frame
		void Update () {
			updateForceTimer += Time.deltaTime;
			if(updateForceTimer < UPDATE_FORCE_INTERVAL) 
				return;
			// Subtracting one keeps the leftover time, so 1.03 becomes 0.03. Even a long frame
			// still triggers at most one recompute.
			updateForceTimer --;
			UpdateForce();
		}
		
		void UpdateForce()
		{
			for (int count=0;count<agentArray.Count;++count)
			{
				Vector2 backForce = ComputeBackForce(agentArray[count]) * backWeight;
				
				Vector2 alignmentForce = ComputeAlignmentForce(agentArray[count]) * alignmentWeight;
				Vector2 cohesionForce = ComputeCohesionForce(agentArray[count]) * cohesionWeight;
	            Vector2 separationForce = ComputeSeparationForce (agentArray[count])*separationWeight;
				
				Vector2 stopForce = ComputeStopForce (agentArray[count]) * stopWeight;
				
				// The new force replaces the previous one. It stays in effect until the next
				// recompute a second later.
				agentArray[count].force = alignmentForce + cohesionForce + separationForce + stopForce + backForce;
			}
		}
		
		
		//	 Steer towards the average heading of local flockmates	
		Vector2 ComputeAlignmentForce (FlockBehaviour currentAgent)
		{
		    Vector2 result = new Vector2();
		    int neighborCount = 0;
		
		    for (int count=0;count<agentArray.Count;++count)
		    {	
		        if (agentArray[count]!=currentAgent
		            && currentAgent.DistanceFrom(agentArray[count])<NEIGHBOR_DISTANCE)
		        {
		            result.x += agentArray[count].velocity.x;
		            result.y += agentArray[count].velocity.y;
		            neighborCount ++;
		        }
		    }
		
		    if (neighborCount==0)
		    {
		        return result;
		    }
		
		    // With neighbour velocities (0.2,0) and (0,0.2), the average is (0.1,0.1), which
		    // normalises to about (0.707,0.707). With no neighbours, the result is the zero
		    // vector.
		    result.x /= neighborCount;
		    result.y /= neighborCount;
			
			result.Normalize();
			
		    return result;
		}
		
		Vector2 ComputeCohesionForce (FlockBehaviour currentAgent)
		{
		    Vector2 result = new Vector2();
		    int neighborCount = 0;
		
		    for (int count=0;count<agentArray.Count;++count)
		    {
		        if (agentArray[count]!=currentAgent)
		        {
		            float distance = currentAgent.DistanceFrom(agentArray[count]);
		            if (distance < NEIGHBOR_DISTANCE)
		            {
		                result += agentArray[count].position;
		                neighborCount ++;
		            }
		        }
		    }
		
		    if (neighborCount==0)
		    {
		        return result;
		    }
		
		    result /= neighborCount;
		
		    // This is the vector to the neighbours' centre and is not normalised, so it grows with
		    // distance up to NEIGHBOR_DISTANCE. A centre 2 units to the right gives (2,0).
		    Vector2 steerVec = result - currentAgent.position;
		
		    return steerVec;
		}
		
		Vector2 ComputeStopForce(FlockBehaviour currentAgent)
		{
			// While the member glides, the force opposes its velocity. The member's own
			// minimum-speed clamp still keeps it moving.
			return currentAgent.isFly ? Vector2.zero : -currentAgent.velocity;
		}
		
		
		Vector2 ComputeSeparationForce(FlockBehaviour currentAgent)
		{
		    Vector2 result = new Vector2();
		    int neighborCount = 0;
		
		    for (int count=0;count<agentArray.Count;++count)
		    {
		        if (agentArray[count]!=currentAgent)
		        {
					Vector2 diffVec = currentAgent.position - agentArray[count].position;
					float distance = diffVec.magnitude;
					if(distance<separationDistance)
					{
						// Each close neighbour adds a push whose size is 1/d² away from it. At
						// d=0.5 the push is 4, and at d=0.25 it is 16.
						Vector2 singleResult = diffVec.normalized/diffVec.sqrMagnitude;
						result += singleResult;
        			    neighborCount ++;
					}
		        }
		    }
		
		    if (neighborCount==0)
		    {
		        return result;
		    }
		
		    result /= neighborCount;
			
		    return result;
		}
		
		Vector2 ComputeWallForce(FlockBehaviour currentAgent)
		{
			Vector2 wallForce = new Vector2();
			if(currentAgent.position.y > 10.24f)	//值位于边界时,根据不同的的位置增加一个力
			{
				wallForce = new Vector2(0,10);
			}
			return wallForce;
		}
		
		Vector2 ComputeBackForce(FlockBehaviour currentAgent)
		{
			Vector2 parentForce = Vector2.zero;
			// Only the first side that fails is used, checked in the order left, right, bottom,
			// top. A member past both a left and a top edge is pushed only in x.
			if(!bound.Contains(currentAgent.position))
			{
				if(bound.xMin> currentAgent.position.x)
				{
					parentForce = new Vector2(1,0);
				}
				else if(bound.xMax < currentAgent.position.x)
				{
					parentForce = new Vector2(-1,0);
				}
				else if(bound.yMin > currentAgent.position.y)
				{
					parentForce = new Vector2(0,1);
				}
				else if(bound.yMax < currentAgent.position.y)
				{
					parentForce = new Vector2(0,-1);
				}
			}
			return parentForce;
		}
	}
}
