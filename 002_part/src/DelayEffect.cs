/*
 * An effect that keeps its target hidden until progress reaches 0.99, then shows it again.
 */
using System; 
using UnityEngine;

	[Serializable]
	public class DelayEffect : Effect{
	    
	    public override void Init(object data){
	        base.Init(data);
	    }
	    
	    public override void doEffect(float percent){
	    	if(percent < 0.99f)
	        	target.SetVisible(false);
	        else
	        	target.SetVisible(true);
	    }
	}
