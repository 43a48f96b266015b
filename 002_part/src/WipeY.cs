/*
 * Slides the target vertically by setting rect.y through linear interpolation from fromY to toY.
 * For example, 0 to 100 at 0.3 gives 30.
 */
using System; 
using UnityEngine;
[Serializable]
public class WipeY : Effect{
    
    protected int fromY;
    protected int toY;
    
    public override void Init(object data){
        base.Init(data);
        fromY = getInt("fromY");
        toY = getInt("toY");
    }
    
    public override void doEffect(float percent){
        target.rect.y = func_linear(fromY,toY,percent);
    }
}
