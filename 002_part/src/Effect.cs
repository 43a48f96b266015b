/*
 * Timed visual effects built from a hashtable. createEffect picks a subclass from the "type"
 * entry, or returns null for an unknown type, and Init merges the data. doEffect(cur, total) turns
 * elapsed time into a fraction clamped to 0..1 and passes it to the subclass's doEffect(percent).
 */
using System; 
using UnityEngine;
using System.Collections;

[Serializable]
public class Effect : FTEBaseVO{
    public static string WIPEX = "wipex";
    public static string WIPEY = "wipey";
    public static string FADEOUT = "fadeout";
    public static string DEALY = "delay";
    
    public static Effect createEffect(object data){
        Effect ef = null;
        
        if(data == null) return null;
        
        string type = (data as Hashtable)["type"] as string;
        if(type == WIPEX)
	  ef = new WipeX();
        else if(type == WIPEY)
	  ef = new WipeY();
        else if(type == FADEOUT)
	  ef = new FadeOutEffect();
        else if(type == DEALY)
	  ef = new DelayEffect();
        else return null;
        
        if(ef != null)
	  ef.Init(data);
        
        return ef;
    }
    
    protected UIElement _target;
        
    public virtual void Init(object data){
        mergeDataFrom(data);
    }
        
    public virtual UIElement target {
        get { return _target; }
        set { _target = value; }
    }
        
    
    public virtual void doEffect(float cur, float total){
        float k = 1;
        
        // A total of zero counts as full progress, so k stays 1. For example, cur 3 and total 2
        // give 1.5, which is clamped to 1.
        if(total != 0)
	  k = cur/total;

        	  
        k = k >= 1 ? 1 : k;
        k = k <= 0 ? 0 : k;
        
        doEffect(k);
    }
    
    public virtual void doEffect(float percent){}
    
    /// <summary>
    /// Linear interpolation: percent 0 gives fx and 1 gives tx. For example, fx 1 and tx 0 at 0.25
    /// give 0.75.
    /// </summary>
    protected virtual float func_linear(float fx, float tx, float percent){
        return fx*(1-percent) + tx*percent;
    }
}
