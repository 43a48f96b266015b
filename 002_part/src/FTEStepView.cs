/*
 * Shows one tutorial step described by a StepVO: Init builds its UI elements through
 * ElementFactory, sorts them into draw lists and wires buttons, typing text, light and NPC view.
 * FixedUpdate and Update run a status machine of fade in, waiting for a tap or timer, then fade
 * out, and each outcome goes to IEventHandler.handleItemAction. Draw layers below-mask elements,
 * the mask and the rest inside rect. FTEStoryCardStepView keeps the status machine for a maskless
 * story card that advances on a timer.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using fortress;
[System.Serializable]
public class FTEStepView:UIElement
{
    protected StepVO stepVO;
    protected IEventHandler @delegate;
    /// <summary>
    /// belowMaskList is drawn before the mask and simpleUIList after it, and in this class only
    /// simpleUIList is updated; nextGroupList holds "next" group elements, which also sit in one of
    /// the other two.
    /// </summary>
    protected UnityScript.Lang.Array belowMaskList;
    protected UnityScript.Lang.Array simpleUIList;
    protected UnityScript.Lang.Array nextGroupList;
    public FTEMask mask;
    /// <summary>
    /// 0 means no timer, 1 armed, 2 already fired, so the time2Next timer fires once; dtime counts
    /// from Init, etime from the start of the current fade.
    /// </summary>
    protected int timeFlag;
    protected float dtime;
    protected float etime;
    protected int status;
    protected SimpleButton npcNextButton;
    protected SimpleButton actionButton;
    protected TypingText typingText;
    protected NPCView npcView;
    protected FTELight light;
    protected FTEEndView fend;
    public Effect fadeInEffect;
    public Effect fadeOutEffect;


    /// <summary>
    /// The status values run in this numeric order, and the story card's buttonHandler compares
    /// them with &gt;=.
    /// </summary>
    [NonSerialized]
    public static int ST_INITED = 0;
    [NonSerialized]
    public static int ST_FADEIN = 1;
    [NonSerialized]
    public static int ST_FADEIN_END = 2;
    [NonSerialized]
    public static int ST_FADEOUT = 3;
    [NonSerialized]
    public static int ST_FADEOUT_END = 4;
    private Vector2 elementOffset = new Vector2(0, 0);
    protected int uframe = 0;
    /// <summary>
    /// Set when a touch begins and cleared if it moves or is cancelled, so only a still tap counts.
    /// </summary>
    protected bool m_bTouch = false;
    /// <summary>
    /// Must run before startFadeIn, Update and Draw, since it creates the mask and the lists they
    /// use. Without showMask the StepVO's maskAlpha is set to 0, so startFadeIn fades the mask to
    /// transparent.
    /// </summary>
    public virtual void  Init(StepVO stepVO, IEventHandler @delegate)
    {
        this.stepVO = stepVO;
        this.@delegate = @delegate;
        this.mask = new FTEMask();
        if (!stepVO.showMask)
            stepVO.maskAlpha = 0;
        this.mask.Sys_Constructor();
        UIElement uiEle = null;
        belowMaskList = (UnityScript.Lang.Array) new object[]{};
        simpleUIList = (UnityScript.Lang.Array) new object[]{};
        nextGroupList = (UnityScript.Lang.Array) new object[]{};
        ElementVO elementVO = null;
        bool hasTypingText = false;
        for (int i = 0; i < stepVO.uiElements.length; i++)
        {
            // Elements the factory cannot build are skipped; the order of uiElements becomes the
            // draw order within each list.
            elementVO = (ElementVO) stepVO.uiElements[i];
            uiEle = ElementFactory.getInstance().creatElement(elementVO);
            if (uiEle == null)
            {
                continue;
            }
            if (mask != null)
                mask.stepStr = string.Empty + stepVO.curStep;
            string element_type = elementVO.type;
            if (element_type == (FTEConstant.ElementType.ET_BlueNext) || element_type == (FTEConstant.ElementType.ET_Button))
            {
                uiEle.OnClick = this.buttonHandler;
                // One button can be both the action button and the NPC next button; the last
                // matching element wins for each.
                if (elementVO.action == (FTEConstant.Action.Next))
                    actionButton = (SimpleButton) uiEle;
                if (elementVO.group == "npc")
                    npcNextButton = (SimpleButton) uiEle;
            }
            else if (element_type == (FTEConstant.ElementType.ET_TypingText) || element_type == (FTEConstant.ElementType.ET_FloatText))
            {
                ((uiEle as TypingText)).typeEndFunc = new ActionCallable(o => this.typeEndFunc(o as TypingText));
                hasTypingText = true;
                typingText = (uiEle as TypingText);
            }
            else if (element_type == (FTEConstant.ElementType.ET_Hand))
            {
            }
            else if (element_type == (FTEConstant.ElementType.ET_Light))
                light = (uiEle as FTELight);
            else if (element_type == (FTEConstant.ElementType.ET_END))
            {
                fend = (uiEle as FTEEndView);
                fend.endedFunc = this.endFTE;
            }
            else if (element_type == (FTEConstant.ElementType.ET_NpcView))
                npcView = (uiEle as NPCView);
            // The typing text and the NPC next button stay out of the lists, so this view neither
            // updates nor draws them; the NPC view may receive them below.
            if (uiEle == (typingText) || uiEle == (npcNextButton))
                continue;
            if (elementVO.group == "next")
                nextGroupList.push(uiEle);
            if (elementVO.belowMask)
                belowMaskList.push(uiEle);
            else
                simpleUIList.push(uiEle);
        }
        // Done after the loop because the light and the action button may appear in either order.
        if (light != null && actionButton != null)
            light.aroundRect(actionButton.rect);
        if (npcView != null && typingText != null)
        {
            npcView.setTypingText(typingText);
            npcView.typeEndFunc = new DelegateCallable(this.typeEndFunc);
        }
        // Without typing text the "next" group shows at once if showNext is set; with it, the
        // group waits for typeEndFunc.
        setGroupUIVisible((!hasTypingText?stepVO.showNext:false));
        // A positive time2Next arms the FixedUpdate timer in place of the NPC view's button; with
        // time2Next 3 the step reports "next" about 3 seconds after Init.
        if (stepVO.time2Next > 0)
            timeFlag = 1;
        else if (npcView != null)
        {
            if (npcNextButton != null)
                npcView.setNextButton(npcNextButton);
            // With no explicit Next button, the NPC view's own next button is taken over and made
            // to send Next through buttonHandler.
            if (actionButton == null)
            {
                actionButton = ((SimpleButton) (npcView.nextButton));
                actionButton.clickParam = (FTEConstant.Action.Next);
                actionButton.OnClick = this.buttonHandler;
            }
        }
        this.fadeInEffect = stepVO.fadeInEffect;
        this.fadeOutEffect = stepVO.fadeOutEffect;
        if (fadeInEffect != null)
            this.fadeInEffect.target = this;
        if (fadeOutEffect != null)
            this.fadeOutEffect.target = this;
        this.status = ST_INITED;
        this.dtime = 0;
	}
	
    public virtual void setNextButton(object b)
	{
	}
	
    /// <summary>
    /// Showing also runs focusCameraRect, and fades the mask out when mask, light and NPC view all
    /// exist and the action button is not the NPC view's own button.
    /// </summary>
    public virtual void setGroupUIVisible(bool b)
    {
        UIElement groupElement = null;
        System.Collections.IEnumerator groupEnum = UnityScript.Lang.UnityRuntimeServices.GetEnumerator(this.nextGroupList);
        while (groupEnum.MoveNext())
        {
            object current = groupEnum.Current;
            if (!(current is UIElement))
                current = ((UIElement) (Boo.Lang.Runtime.RuntimeServices.Coerce(current, typeof(UIElement))));
            groupElement = ((UIElement) (current));
            groupElement.SetVisible(b);
            UnityScript.Lang.UnityRuntimeServices.Update(groupEnum, groupElement);
        }
        if (b)
            focusCameraRect();
        if (b && mask != null && light != null && npcView != null && !Boo.Lang.Runtime.RuntimeServices.EqualityOperator(actionButton, npcView.nextButton))
            mask.startFadeOut();
    }
	
    protected virtual void focusCameraRect()
    {
        if (stepVO.focusCamera)
        {
            // The slot comes from the first '/'-separated part starting with "bpos": "ui/bpos12"
            // gives 12. With no such part slotId stays -1 and nothing is done, not even the light
            // framing of the else branch.
            string value = stepVO.focusSlotId;
            string[] arr = value.Split(new char[] { '/' });
            int slotId = -1;
            foreach (string str in arr)
            {
                if (str.StartsWith("bpos")){
                    slotId = Global.INT32(str.Substring("bpos".Length));
                    break;
                }
            }
            if (slotId >= 0)
            {

                // The group is hidden while the camera moves, because its positions are only
                // recomputed in FocusCameraRectCallback, which shows it again.
                System.Collections.IEnumerator e = UnityScript.Lang.UnityRuntimeServices.GetEnumerator(this.nextGroupList);
                while (e.MoveNext())
                {
                    object current = e.Current;
                    if (!(current is UIElement))
                        current = ((UIElement) (Boo.Lang.Runtime.RuntimeServices.Coerce(current, typeof(UIElement))));
                    UIElement element = ((UIElement) (current));
                    element.SetVisible(false);
                    UnityScript.Lang.UnityRuntimeServices.Update(e, element);
                }
                GameMain.instance().GetBuildingController().MoveCameraToSlot(slotId, true, new System.Action(FocusCameraRectCallback));
            }
        }
        else if (light != null && actionButton != null)
			light.aroundRect(actionButton.rect);
	}

    /// <summary>
    /// Given to MoveCameraToSlot as its callback: maps the slot's screen position to the 640 by 960
    /// layout with y flipped, then moves and shows each "next" group element there.
    /// </summary>
    void FocusCameraRectCallback()
    {
        float x_field;
        float y_field;
        Vector2 slotPos;
        UIElement element = null;
        slotPos = new Vector2();
        //get slot position
        slotPos = GameMain.instance().GetBuildingController().GetSlotScreenPosition(stepVO.focusSlotId);
        x_field = slotPos.x;
        y_field = UnityEngine.Screen.height - slotPos.y;
        // On a 1280 by 1920 screen a slot at (640, 480) gives x 640/1280*640 = 320 and y
        // (1920-480)/1920*960+65 = 785.
        x_field = x_field / UnityEngine.Screen.width * 640; 
        y_field = y_field / UnityEngine.Screen.height * 960 + 65; 
        System.Collections.IEnumerator groupEnum = UnityScript.Lang.UnityRuntimeServices.GetEnumerator(this.nextGroupList);
        while (groupEnum.MoveNext())
        {
            object current = groupEnum.Current;
            if (!(current is UIElement))
                current = ((UIElement) (Boo.Lang.Runtime.RuntimeServices.Coerce(current, typeof(UIElement))));
            element = ((UIElement) (current));
            element.focusCamera(x_field, y_field);
            UnityScript.Lang.UnityRuntimeServices.Update(groupEnum, element);
            element.SetVisible(true);
            UnityScript.Lang.UnityRuntimeServices.Update(groupEnum, element);
        }
        if (light != null && actionButton != null)
            light.aroundRect(actionButton.rect);
    }

    /// <summary>
    /// Called when typing finishes, from the TypingText or through the NPC view; only then can the
    /// "next" group appear.
    /// </summary>
    protected virtual void typeEndFunc(TypingText tt)
    {
        if (stepVO.showNext)
            setGroupUIVisible(true);
	}
	
    /// <summary>
    /// Forwards clickParam as a string together with this step's StepVO; with no delegate the click
    /// is dropped.
    /// </summary>
    protected virtual void buttonHandler(object clickParam)
    {
        if (@delegate != null)
        {
            @delegate.handleItemAction((string) ((clickParam is string ? clickParam : Boo.Lang.Runtime.RuntimeServices.Coerce(clickParam, typeof(string)))), stepVO);
        }
	}
	
    /// <summary>
    /// endFTE is the FTEEndView's endedFunc and reports "end"; time2Next and touch2Next both report
    /// "next".
    /// </summary>
    protected virtual void endFTE()
    {
        if (@delegate != null)
            @delegate.handleItemAction("end", stepVO);
    }
    protected virtual void time2Next()
    {
        if (@delegate != null)
            @delegate.handleItemAction("next", stepVO);
    }
    protected virtual void touch2Next()
    {
        if (@delegate != null)
            @delegate.handleItemAction("next", stepVO);
    }
    /// <summary>
    /// True when both components lie strictly within 0.01 of zero, which Draw treats as no offset.
    /// </summary>
    private bool isZero(Vector2 vector)
    {
        if ((vector.x > -0.01f && vector.x < 0.01f) && (vector.y > -0.01f && vector.y < 0.01f))
        {
            return true;
        }
        return false;
    }
    public override int Draw()
    {
        if (!visible)
            return 0;
        // Tints drawing with this view's alpha and restores the previous GUI.color at the end, so
        // the fade does not reach other GUI.
        Color prevColor = GUI.color;
        if (alpha < 1f)
            GUI.color = new Color(1f, 1f, 1f, alpha);
        Vector2 tmpPosition = new Vector2();
        if (!isZero(elementOffset))
        {
            // The offset is converted with ScreenToGUIPoint, its y flipped against SCREEN_HEIGHT
            // and raised by half TipFTEMgr.BoxHeight, then added to rect for this draw only; the
            // same amounts are subtracted after EndGroup so rect does not drift.
            tmpPosition = GUIUtility.ScreenToGUIPoint(new Vector2(elementOffset.x,elementOffset.y));
            tmpPosition.y = UIConstants.SCREEN_HEIGHT - tmpPosition.y;
            rect.x += tmpPosition.x;
            rect.y += (tmpPosition.y-TipFTEMgr.BoxHeight/2);
        }
        GUI.BeginGroup(rect);
        // Below-mask elements go first so the mask covers them; the remaining content is drawn
        // over the mask.
        DrawBelowMask();
        DrawMask();
        DrawContent();
        GUI.EndGroup();
        if (!isZero(elementOffset))
        {
            rect.x -= tmpPosition.x;
            rect.y -= (tmpPosition.y - TipFTEMgr.BoxHeight / 2);
        }
        GUI.color = prevColor;
        return 0;
    }
	
	/// <summary>
	/// Advances both timers by the fixed step, fires the timer once and steps the active fade;
	/// below-mask elements get no FixedUpdate here.
	/// </summary>
	public override void  FixedUpdate ()
    {
        dtime += Time.fixedDeltaTime;
        etime += Time.fixedDeltaTime;
        if (timeFlag == 1 && dtime >= stepVO.time2Next)
        {
            timeFlag = 2;
            time2Next();
        }
        if (status == ST_FADEIN)
        {
            fadeInStep(etime, stepVO.fadeInTime);
        }
        else if (status == ST_FADEOUT)
        {
            fadeOutStep(etime, stepVO.fadeOutTime);
        }
        for (int i = 0; i < this.simpleUIList.length; i++)
            (this.simpleUIList[i] as UIElement).FixedUpdate();
        if (mask != null)
            mask.FixedUpdate();
    }
	
	/// <summary>
	/// Input is checked only in ST_FADEIN_END, so taps during either fade are ignored.
	/// </summary>
	public override void Update ()
	{
        for (int i = 0; i < this.simpleUIList.length; i++)
            (this.simpleUIList[i] as UIElement).Update();
        if (status == ST_FADEIN_END)
            checkTouch();
	}
	
    protected virtual void DrawBelowMask()
    {
        if (null == this.belowMaskList)
            return;
        for (int i = 0; i < this.belowMaskList.length; i++)
            (this.belowMaskList[i] as UIElement).Draw();
    }

    /// <summary>
    /// Content above the mask stays hidden for the whole fade-in.
    /// </summary>
    protected virtual void DrawContent()
    {
        if (null == this.simpleUIList || status == ST_FADEIN)
            return;
        for (int i = 0; i < this.simpleUIList.length; i++)
            (this.simpleUIList[i] as UIElement).Draw();
    }
    /// <summary>
    /// On iOS and Android only the first touch counts, registering on the frame it ends if it began
    /// without moving or cancelling; elsewhere a left mouse press counts on the frame it goes down.
    /// </summary>
    protected virtual bool isTouched()
    {
        bool touched = false;
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
        {
            if (Input.touchCount > 0)
            {
                Touch touch = Input.touches[0];
                if (touch.phase == TouchPhase.Began)
                {
                    m_bTouch = true;
                }
                else if (touch.phase == TouchPhase.Canceled)
                {
                    m_bTouch = false;
                }
                else if (touch.phase == TouchPhase.Moved)
                {
                    m_bTouch = false;
                }
                else if (touch.phase == TouchPhase.Ended)
                {
                    touched = m_bTouch;
                    m_bTouch = false;
                }
            }
        }
        else if (Input.GetMouseButtonDown(0))
            touched = true;
        return touched;
    }

    /// <summary>
    /// A tap first finishes the typing; once canEndType is false, a tap calls touch2Next only if
    /// touchNext is set.
    /// </summary>
    protected virtual void checkTouch()
    {
        if (typingText != null && typingText.canEndType || 
			stepVO != null && stepVO.touchNext)
        {
            if (!isTouched())
                return;
            if (typingText != null && typingText.canEndType)
                typingText.endTyping();
            else
                touch2Next();
        }
    }

    protected virtual void DrawMask()
    {
        if (mask == null)
            return;
        mask.Draw();
    }
	
	/// <summary>
	/// Emptying simpleUIList stops updating and drawing the content; below-mask elements and the
	/// mask stay while the mask fades out.
	/// </summary>
	public virtual void  hide()
    {
        simpleUIList = (UnityScript.Lang.Array) new object[]{};
        if (mask != null)
            mask.startFadeOut();
    }

    /// <summary>
    /// Applies the effect at time 0 at once, so a fadeInTime of 0 or less ends the fade-in within
    /// this call.
    /// </summary>
    public virtual void startFadeIn()
    {
        this.status = ST_FADEIN;
        this.etime = 0;
        if (mask != null)
            mask.startFadeInToAlpha(stepVO.maskAlpha);
        fadeInStep(0f, stepVO.fadeInTime);
    }

    /// <summary>
    /// Ignored unless the fade-in has ended, so a fade-out cannot cut into it or start twice.
    /// </summary>
    public virtual void startFadeOut()
    {
        if (status != ST_FADEIN_END)
            return;
        status = ST_FADEOUT;
        etime = 0;
        fadeOutStep(0f, stepVO.fadeOutTime);
    }

    protected virtual void fadeInStep(float cur, float total)
    {
        if (fadeInEffect != null)
            fadeInEffect.doEffect(cur, total);
        if (cur >= total)
            fadeInEnd();
    }

    /// <summary>
    /// The status guard lets this run once per fade-in; it reports with the view itself rather than
    /// the StepVO, then starts typing and the end view.
    /// </summary>
    protected virtual void fadeInEnd()
    {
        if (status != ST_FADEIN)
            return;
        status = ST_FADEIN_END;
        this.@delegate.handleItemAction(FTEConstant.Action.FadeIn_End, this);
        if (typingText != null)
            typingText.startTyping();
        if (fend != null)
            fend.startPlay();
	}
	
    protected virtual void fadeOutStep(float cur, float total)
    {
        if (this.fadeOutEffect != null)
            fadeOutEffect.doEffect(cur, total);
        if (cur >= total)
            fadeOutEnd();
    }

    protected virtual void fadeOutEnd()
    {
        if (status != ST_FADEOUT)
            return;
        status = ST_FADEOUT_END;
        @delegate.handleItemAction(FTEConstant.Action.FadeOut_End, this);
    }

    public virtual void SetOffset(Vector2 offset)
    {
        this.elementOffset = offset;
    }
}

/// <summary>
/// A story card step with no mask or typing text: its timer and fades run in Update, and when
/// time2Next passes it fades out and reports endAction.
/// </summary>
[System.Serializable]
public class FTEStoryCardStepView : FTEStepView
{
	protected SimpleTexture2D texture_bg1;
    protected EffectTexture2D texture_bg2;
    protected EffectTexture2D texture_bg3;
    protected FTEStoryText ftext_1;
    protected FTEStoryText ftext_2;
    protected Rect textRect = default(Rect);
    protected string endAction;
    /// <summary>
    /// Replaces the base Init instead of calling it, so no mask, light, NPC view or fade-in effect
    /// is set up; textRect is read from the StepVO's "textRect.*" integers.
    /// </summary>
    public override void Init( StepVO stepVO, IEventHandler @delegate)
	{
        this.stepVO = stepVO;
        this.@delegate = @delegate;
        this.alpha = 1f;
        this.textRect = default(Rect);
        this.fadeOutEffect = stepVO.fadeOutEffect;
        if (!Boo.Lang.Runtime.RuntimeServices.EqualityOperator(fadeOutEffect, null))
            fadeOutEffect.target = this;
        this.textRect.x = ((FTEBaseVO) (stepVO)).getInt("textRect.x");
        this.textRect.y = ((FTEBaseVO) (stepVO)).getInt("textRect.y");
        this.textRect.width = ((FTEBaseVO) (stepVO)).getInt("textRect.width");
        this.textRect.height = ((FTEBaseVO) (stepVO)).getInt("textRect.height");
        UIElement uiEle = null;
        ElementVO elementVO = null;
        belowMaskList = (UnityScript.Lang.Array) new object[]{};
        simpleUIList = (UnityScript.Lang.Array) new object[]{};
		nextGroupList = (UnityScript.Lang.Array) new object[]{};
        FTEStoryText textUI = null;
        for (int i = 0; i < stepVO.uiElements.length; i++)
        {
            object current = stepVO.uiElements[i];
            if (!(current is ElementVO))
                current = ((ElementVO) (Boo.Lang.Runtime.RuntimeServices.Coerce(current, typeof(ElementVO))));
            elementVO = ((ElementVO) (current));
            uiEle = ElementFactory.getInstance().creatElement(elementVO);
            if (uiEle == null)
            {
                continue;
            }
            SimpleButton button = null;
            button = (uiEle as SimpleButton);
            // Every button goes to simpleUIList and clicks through buttonHandler; a SkipToEnd
            // button shows only when FTEMgr.isUserDidSecondFTE() is true.
            if (!Boo.Lang.Runtime.RuntimeServices.EqualityOperator(button, null))
            {
                button.OnClick = this.buttonHandler;
                simpleUIList.push(uiEle);
                if (Boo.Lang.Runtime.RuntimeServices.EqualityOperator(button.clickParam, FTEConstant.Action.SkipToEnd))
                    button.SetVisible(FTEMgr.isUserDidSecondFTE());
            }
            else
            {
                string element_type = elementVO.type;
                // Story text goes to belowMaskList, which Draw places inside textRect, and starts
                // its effect at once.
                if (element_type == (FTEConstant.ElementType.ET_StoreText))
                {
                    belowMaskList.push(uiEle);
                    textUI = (uiEle as FTEStoryText);
                    textUI.startEffect();
                }
                else
                {
                    if (element_type == (FTEConstant.ElementType.ET_EffectTexture))
                        (uiEle as EffectElement).startEffect();
                    simpleUIList.push(uiEle);
                }
            }
        }
        setGroupUIVisible(false);
        this.status = ST_INITED;
		// Armed unconditionally; with time2Next 0 the card advances on its first Update.
		this.timeFlag = 1;	//open time2next
        this.endAction = FTEConstant.Action.Next;
	}
	
    /// <summary>
    /// Runs when the timer fires; after a SkipToEnd click endAction is null and no fade-out starts.
    /// </summary>
    protected virtual void typeEndFunc()
	{
		if(endAction != null)
			startFadeOut();
    }
    /// <summary>
    /// Show_GlobalMask is sent with true only when endAction is Next, even if the base call
    /// returned early because the fade-in had not ended.
    /// </summary>
    public override void startFadeOut()
    {
        base.startFadeOut();
        @delegate.handleItemAction(FTEConstant.Action.Show_GlobalMask, endAction == (FTEConstant.Action.Next));
    }
    /// <summary>
    /// Clicks are ignored from ST_FADEOUT on. SkipToEnd clears endAction, stopping the timer-driven
    /// fade-out; clicks are forwarded with typeof(StepVO) instead of the step data.
    /// </summary>
    protected override void buttonHandler(object clickParam)
    {
        if (status >= ST_FADEOUT)
            return;
        object param = clickParam;
        if (Boo.Lang.Runtime.RuntimeServices.EqualityOperator(param, FTEConstant.Action.SkipToEnd))
        {
            endAction = null;
        }
        if (@delegate != null)
        {
            @delegate.handleItemAction((string) ((clickParam is string ? clickParam : Boo.Lang.Runtime.RuntimeServices.Coerce(clickParam, typeof(string)))), typeof(StepVO));
        }
    }
    public override void Update()
    {
        UIElement uiEle = null;
        System.Collections.IEnumerator simpleEnum = UnityScript.Lang.UnityRuntimeServices.GetEnumerator(this.simpleUIList);
        while (simpleEnum.MoveNext())
        {
            object current = simpleEnum.Current;
            if (!(current is UIElement))
                current = ((UIElement) (Boo.Lang.Runtime.RuntimeServices.Coerce(current, typeof(UIElement))));
            uiEle = ((UIElement) (current));
            uiEle.Update();
            UnityScript.Lang.UnityRuntimeServices.Update(simpleEnum, uiEle);
        }
        System.Collections.IEnumerator belowEnum = UnityScript.Lang.UnityRuntimeServices.GetEnumerator(this.belowMaskList);
        while (belowEnum.MoveNext())
        {
            object current = belowEnum.Current;
            if (!(current is UIElement))
                current = ((UIElement) (Boo.Lang.Runtime.RuntimeServices.Coerce(current, typeof(UIElement))));
            uiEle = ((UIElement) (current));
            uiEle.Update();
            UnityScript.Lang.UnityRuntimeServices.Update(belowEnum, uiEle);
        }
        // Timing runs here on Time.deltaTime, and the strict comparison makes time2Next 2 fire on
        // the first frame after 2 seconds.
        this.dtime += Time.deltaTime;
        this.etime += Time.deltaTime;
        if (this.status == ST_FADEIN)
        {
            fadeInStep(etime, stepVO.fadeInTime);
        }
        else if (this.status == ST_FADEOUT)
        {
            fix_fadeOutStep(etime, stepVO.fadeOutTime);
        }
        if (timeFlag == 1 && dtime > stepVO.time2Next)
        {
            timeFlag = 2;
            typeEndFunc();
        }
    }
	
    /// <summary>
    /// Only forwards FixedUpdate to both lists; the base timer and fades do not run here.
    /// </summary>
    public override void FixedUpdate()
    {
        UIElement uiEle = null;
        System.Collections.IEnumerator simpleEnum = UnityScript.Lang.UnityRuntimeServices.GetEnumerator(this.simpleUIList);
        while (simpleEnum.MoveNext())
        {
            object current = simpleEnum.Current;
            if (!(current is UIElement))
                current = ((UIElement) (Boo.Lang.Runtime.RuntimeServices.Coerce(current, typeof(UIElement))));
            uiEle = ((UIElement) (current));
            uiEle.FixedUpdate();
            UnityScript.Lang.UnityRuntimeServices.Update(simpleEnum, uiEle);
        }
        System.Collections.IEnumerator belowEnum = UnityScript.Lang.UnityRuntimeServices.GetEnumerator(this.belowMaskList);
        while (belowEnum.MoveNext())
        {
            object current = belowEnum.Current;
            if (!(current is UIElement))
                current = ((UIElement) (Boo.Lang.Runtime.RuntimeServices.Coerce(current, typeof(UIElement))));
            uiEle = ((UIElement) (current));
            uiEle.FixedUpdate();
            UnityScript.Lang.UnityRuntimeServices.Update(belowEnum, uiEle);
        }
    }
    protected virtual void fix_fadeOutStep(float cur, float total)
    {
        if (fadeOutEffect != null)
            fadeOutEffect.doEffect(cur, total);
        if (cur >= total)
            fix_fadeOutEnd();
    }
    /// <summary>
    /// Runs once per fade-out; writing 0 into stepVO.fadeOutTime makes any later fade-out with this
    /// StepVO end at its first step.
    /// </summary>
    protected virtual void fix_fadeOutEnd()
    {
        if (status != ST_FADEOUT)
            return;
        status = ST_FADEOUT_END;
        fadeOutEffect = null;
        stepVO.fadeOutTime = 0;
        @delegate.handleItemAction(endAction, typeof(StepVO));
    }

    /// <summary>
    /// Ignores visible and the offset; story text is drawn in textRect nested inside rect, so
    /// textRect is relative to rect.
    /// </summary>
    public override int Draw()
    {
        Color prevColor = GUI.color;
        if (alpha < 1f)
            GUI.color = new Color(1f, 1f, 1f, alpha);
        GUI.BeginGroup(rect);
        UIElement uiEle = null;
        int i;
        for (i = 0; i < this.simpleUIList.length; i++)
            (this.simpleUIList[i] as UIElement).Draw();
        System.Collections.IEnumerator nextEnum = UnityScript.Lang.UnityRuntimeServices.GetEnumerator(this.nextGroupList);
        while (nextEnum.MoveNext())
        {
            object current = nextEnum.Current;
            if (!(current is UIElement))
                current = ((UIElement) (Boo.Lang.Runtime.RuntimeServices.Coerce(current, typeof(UIElement))));
            uiEle = ((UIElement) (current));
            uiEle.Draw();
            UnityScript.Lang.UnityRuntimeServices.Update(nextEnum, uiEle);
        }
        GUI.BeginGroup(textRect);
        UIElement textUI;
        System.Collections.IEnumerator belowEnum = UnityScript.Lang.UnityRuntimeServices.GetEnumerator(this.belowMaskList);
        while (belowEnum.MoveNext())
        {
            object current = belowEnum.Current;
            if (!(current is UIElement))
                current = ((UIElement) (Boo.Lang.Runtime.RuntimeServices.Coerce(current, typeof(UIElement))));
            textUI = ((UIElement) (current));
            textUI.Draw();
            UnityScript.Lang.UnityRuntimeServices.Update(belowEnum, textUI);
        }
        GUI.EndGroup();
        GUI.EndGroup();
        GUI.color = prevColor;
        return 0;
    }
}
