/*
 * Slides the target sideways by setting rect.x through linear interpolation from fromX to toX. For
 * example, 0 to 100 at 0.3 gives 30.
 */
using System; 
using UnityEngine;

[Serializable]
public class WipeX : Effect{
    
    protected int fromX;
    protected int toX;
    
    public override void Init(object data){
        base.Init(data);
        fromX = getInt("fromX");
        toX = getInt("toX");
    }
    
    public override void doEffect(float percent){
        target.rect.x = func_linear(fromX,toX,percent);
    }
}
