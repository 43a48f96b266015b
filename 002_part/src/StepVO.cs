/*
 * Holds the settings of one tutorial step, parsed from raw data by mergeDataFrom. These cover next
 * steps, timing, in and out effects, the mask, camera focus, UI elements and optional BI data.
 * setStep then fills defaults for the next and roll-back steps. itemVOCreater turns uiElements
 * list entries into ElementVOs.
 */
using System; 
using UnityEngine;

[Serializable]
public class StepVO : FTEBaseVO {
   
    //type 类型
    public string type;
    //当前步骤
    public int curStep;
    //下一步骤
    public int nextStep;
    //下一步骤
    public UnityScript.Lang.Array nextSteps;
    //配置回滚步骤
    public int rollStep;
    //延时自动下一步骤
    public float time2Next;
    //effect in time;
    public float fadeInTime;
    //effect out time;
    public float fadeOutTime;
    //noui touch next step
    public bool touchNext;
    //入效果
    public Effect fadeInEffect;
    //出效果
    public Effect fadeOutEffect;
    //显示遮罩
    public bool showMask = true;
    //cover alpha
    public float maskAlpha;
    //UI元素
    public UnityScript.Lang.Array uiElements;
    //data
    public object data;
    //focus camera to focusSlotId
    public bool focusCamera = false;
    //focus slot id
    public string focusSlotId;
    public string scenes;
    //是否显示下一步按钮
    public bool showNext = true;
    //BI
    public BIVO biVO;
        
    
    public StepVO (){
    }
    
    public override void mergeDataFrom(object src){
        base.mergeDataFrom(src);
        type = getString("type");
        curStep = getInt("step");
        nextStep = getInt("nextStep");
        nextSteps = parseArray("nextSteps");
        time2Next = getFloat("time2Next");
        // Mask alpha defaults to 0.5 only when the key is absent; a value that is present is read
        // as given.
        maskAlpha = rawData["mask"]!=null ? getFloat("mask") : 0.5f;
        // touchNext is on for any present value except boolean false, so the string "false" still
        // turns it on.
        touchNext = (rawData["touchNext"] != null && !object.Equals(rawData["touchNext"], false)) ? true:false;
        fadeInTime = getFloat("inEffect.time");
        fadeOutTime = getFloat("outEffect.time");
        
        fadeInEffect = Effect.createEffect(getValue("inEffect"));
        fadeOutEffect = Effect.createEffect(getValue("outEffect"));
        
        rollStep = getInt("rollStep");
        // showMask and showNext stay on unless stored as boolean false; focusCamera needs a stored
        // true.
        showMask = object.Equals(getValue("showMask"), false) ? false : true;
        focusCamera = object.Equals(getValue("focusCamera"), true) ? true : false;
        focusSlotId = getString("focusSlotId");
        scenes=getString("scenes");
        showNext = object.Equals(getValue("showNext"), false) ? false : true;

        uiElements = getList("uiElements");
        data = getValue("data");
        
        
        if (rawData["BI"] != null) {
	  biVO = new BIVO();
	  biVO.Init(rawData["BI"]);
        }
    }
    
    public virtual void setStep(int curStep){
        this.curStep = curStep;
        // Zero means unset. Step 4 with no nextStep gets 5, and its rollStep defaults to 4.
        if(nextStep == 0)
	  nextStep = curStep + 1;
        if(rollStep == 0)
	  rollStep = curStep;
    }
    

    public override FTEBaseVO itemVOCreater(string key){
        // Only the uiElements key maps to ElementVO; every other key gets null.
        FTEBaseVO vo = null;
        switch(key){
	  case "uiElements":
	      vo = new ElementVO();
      	    break;
	}
	return vo;
    }
}
