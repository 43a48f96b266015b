/*
 * Fades the target's alpha linearly from fa to ta. With fa 1 and ta 0, half progress gives 0.5.
 */
using System; 
using UnityEngine;
[Serializable]
public class FadeOutEffect : Effect{
    protected float fa = 1;
    protected float ta;
    protected float time = 1;
    
    public override void Init(object data){
        base.Init(data);
        fa = getFloat("fa");
        ta = getFloat("ta");
        time = getFloat("time");
    }
    
    public override void doEffect(float percent){
        target.alpha = func_linear(fa,ta,percent);
    }
}
