/*
 * Picks the view class for a step: story-card steps get FTEStoryCardStepView and every other type
 * gets the plain FTEStepView. getInstance hands out one shared factory, created on first use.
 */
using System; 
using UnityEngine;
[Serializable]
public class StepViewFactory {
    protected static StepViewFactory _instance;
    public static StepViewFactory getInstance(){
        if(_instance == null) _instance = new StepViewFactory();
        return _instance;
    }
    
    public virtual FTEStepView creatStepView(StepVO stepVO){
        FTEStepView stepView = null;
        if (stepVO.type == FTEConstant.StepType.ST_StoryCard) {
	      stepView = new FTEStoryCardStepView();
        } else {
	      stepView = new FTEStepView();
        }
        return stepView;
    }
}
