/*
 * Runs a sequence of tutorial steps inside a 640x960 group. loadStep reads the "stepN" entry from
 * the FTE data and builds a step view for it. The view that was current becomes prevStepView and
 * fades out while the new one fades in, and the fade-out end action drops the old view. Draw,
 * Update and FixedUpdate forward to both views, and other view actions go up to the delegate given
 * to Init. Init also sets the rect and mask that loadStep and Draw use.
 */
using System; 
using UnityEngine;
using System.Collections;

[Serializable]
public class FTEDialog : IEventHandler{
    
    protected StepVO stepVO;
    protected FTEStepView prevStepView;
    protected FTEStepView nextStepView;
    protected Rect rect;
    
    public bool globalMask = false;
    protected SimpleLabel mask;
    
    public FTEDialog(){}
    
    private HashObject fteData;
    
    public virtual void SetFTEData(Hashtable data){
    	fteData = _Global.HashtableToHashObject(data);
    }
    
    public virtual void SetFTEData(HashObject data){
    	fteData = data;
    }
    
    protected IEventHandler @delegate;
    
    public virtual void Init(IEventHandler @delegate){
    	this.@delegate = @delegate;
        rect = new Rect(0,0,640,960);
        mask = new SimpleLabel();
	mask.Sys_Constructor();
	// The black square texture is loaded only when the new label has no background.
	if(mask.mystyle.normal.background == null)
      	   mask.mystyle.normal.background = TextureMgr.instance().LoadTexture("Textures/UI/background/square_black") as Texture2D;
    }
    
    public virtual void clearStep (){
    	prevStepView = null;
    	nextStepView = null;
    }
	    
    private void clearPrevStep(){
    	prevStepView = null;
    }
    
    public virtual StepVO loadStep(int step){
    	stepVO = new StepVO();
    	
    	// A missing step logs an error and returns null, and both views stay unchanged.
    	if(fteData["step" + step] != null)
    		stepVO.mergeDataFrom(fteData["step" + step]);
   		else {
    		ErrorMgr.instance().PushError("FTE", " STEP: " + step + " Missed!");
    		return null;
    	}
    	
    	stepVO.setStep(step);
    	
        // Shifting the views drives the cross-fade. Loading twice in a row drops the older
        // previous view without waiting for its fade-out.
        prevStepView = nextStepView;
        nextStepView = StepViewFactory.getInstance().creatStepView(stepVO);
        // The step is drawn over the whole design space (its elements are placed in it).
        nextStepView.rect = rect;
        nextStepView.Init(stepVO,this);
        
    	startStep();
    	
    	return stepVO;
   }
   
   public virtual void setNextButton(object b){
	if(nextStepView != null)
		nextStepView.setNextButton(b);
   }
   
   public virtual void hideStep(){
   		if(nextStepView != null)
   			nextStepView.hide();
   }
   
   public virtual void showNext(){
   		if(nextStepView != null)
   			nextStepView.setGroupUIVisible(true);
   }
   
   protected virtual void startStep(){
        if(prevStepView != null)
	  prevStepView.startFadeOut();
        if(nextStepView != null)
	  nextStepView.startFadeIn();
   }
    
    public virtual void handleItemAction(string action, object param)
    {
        // The fade-in end is ignored; the fade-out end releases prevStepView, so it stops drawing
        // and updating.
        if (action == FTEConstant.Action.FadeIn_End) {
            return;
        } else if (action == FTEConstant.Action.FadeOut_End) {
            clearPrevStep();
        } else {
            doItemAction(action,param);
        }
 
    }

    private void doItemAction(string action, object param){
        if(@delegate != null)
            @delegate.handleItemAction(action, param);
    }

    public virtual void Draw(){
        GUI.BeginGroup(rect);
        {
	  // The mask is drawn first, so both views appear above it, with the outgoing view below the
	  // incoming one.
	  if(globalMask) drawGlobalMask();
	  if(prevStepView != null) prevStepView.Draw();
	  if(nextStepView != null) nextStepView.Draw();
        }
        GUI.EndGroup();
    }
    
    protected virtual void drawGlobalMask(){
        Color olColor = GUI.color;
        // The GUI colour is set to opaque black for the mask and restored afterwards, so later GUI
        // calls are unaffected.
        GUI.color = new Color(0,0,0,1);
        mask.Draw();
        GUI.color = olColor;
    }

    public virtual void Update(){
        if(prevStepView != null) prevStepView.Update();
        if(nextStepView != null) nextStepView.Update();
    }

    public virtual void FixedUpdate(){
        if(prevStepView != null) prevStepView.FixedUpdate();
        if(nextStepView != null) nextStepView.FixedUpdate();
    }

    public virtual void SetOffset (Vector2 offset){
        // Only the current view is offset; a view still fading out keeps its position.
        if(nextStepView != null) nextStepView.SetOffset(offset);
    }
    
}
