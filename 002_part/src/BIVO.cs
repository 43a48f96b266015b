/*
 * Holds step and slice read from merged data; a step that reads as zero becomes 200.
 */
using System;

[Serializable]
public class BIVO : FTEBaseVO{
    public int step;
    public int slice;

    public BIVO():base(){}
    
    public virtual void Init(object data){
        mergeDataFrom(data);
        step = getInt("step");
        slice = getInt("slice");
        step = step == 0 ? 200 : step;
    }   
}
