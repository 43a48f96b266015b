/*
 * Pairs a Slider with a numeric InputText so both show one long value kept between a minimum and a
 * maximum, and reports it through onValueChangeFunc. Init sets the range, seeds both controls with
 * the minimum, then wires the input handlers and slider callbacks. Typing moves the slider through
 * SetSliderVal, dragging updates the text through ValueChangedFuncForSlider, and Update copies the
 * slider value back into the text every frame.
 */
using System;
using Boo.Lang;
using UnityEngine;
using fortress;

[Serializable]
public class SliderInputTextCtrl : MonoBehaviour
{
    [SerializeField]
    private InputText inputText;
    [SerializeField]
    private Slider slider;
    public ICallable onValueChangeFunc;
    public ICallable onSliderTouchDown;

    private long mMinVal;
    private long mMaxVal;
    private long mCurVal;

    public virtual void Init(long min, long max)
    {
        if (min > max)
        {
            min = max;
        }
        mMaxVal = max;
        mMinVal = min;


        // With a maximum of 0 or less the slider is set up at 0, though mMinVal and mMaxVal keep
        // the given values.
        if (mMaxVal > 0 )
        {
            slider.Init(mMaxVal);
            // Must follow slider.Init, which resets the minimum to 0.
            slider.SetMinValue(mMinVal);
            slider.SetCurValue(mMinVal);

            //设置初始值
            inputText.txt = string.Empty + mMinVal;
            // onValueChangeFunc must be assigned before Init to receive this first value.
            ValChanged(mMinVal);
        }
        else
        {
            slider.Init(0);
            slider.SetMinValue(0);
            slider.SetCurValue(0);

            //设置初始值
            inputText.txt = string.Empty + 0;

            ValChanged(0);
        }

        InitUIEvent();
    }

    private void InitUIEvent()
    {
        inputText.type = TouchScreenKeyboardType.NumberPad;
        inputText.filterInputFunc = HandlerFilterInputFunc;
        inputText.inputDoneFunc = HandlerInputDoneFunc;
        inputText.Init();

        slider.disableClickOnTrack = false;
        slider.valueChangedFunc = new DelegateCallable(ValueChangedFuncForSlider);
        slider.touchDownFunc = new DelegateCallable(handlerSliderTouchDown);
    }

    private void ValChanged(long val)
    {
        mCurVal = val;
        if (!Boo.Lang.Runtime.RuntimeServices.EqualityOperator(onValueChangeFunc, null))
        {
            onValueChangeFunc.Call(new object[] { mCurVal });
        }
    }

    public virtual void Update()
    {
        this.FixInputTextFromSlider();
    }

    public virtual string HandlerFilterInputFunc(string oldStr, string newStr)
    {
        string str = Global.FilterStringToNumberStr(newStr);
        long val = 0;
        if (string.Equals(str, string.Empty))
        {
            val = 0L;
        }
        else
        {
            val = Global.INT64(str);
        }
        val = (val >= 0L) ? val : 0L;
        // Example: max 50, typed 75 becomes 50; negatives become 0, and SetSliderVal applies the
        // minimum. A zero result is returned as empty text.
        val = (val < mMaxVal) ? val : mMaxVal;
        this.SetSliderVal(val);
        return ((int)val != 0 ? string.Empty + val : string.Empty);
    }

    public virtual string HandlerInputDoneFunc(string input)
    {
        if (string.Equals(Global.FilterStringToNumberStr(input), string.Empty))
        {
            input = string.Empty + this.mMinVal;
            this.SetSliderVal(this.mMinVal);
            return input;
        }
        // Parses the raw input and raises it to the minimum but returns it unchanged: with min 10,
        // input 3 sets the slider to 10, and Update then writes 10 into the field.
        long val = Global.INT64(input);
        val = (val >= mMinVal) ? val : mMinVal;
        this.SetSliderVal(val);
        return input;
    }

    private void FixInputTextFromSlider()
    {
        this.inputText.txt = string.Empty + this.slider.GetCurValue();
    }

    private void SetSliderVal(long val)
    {
        if (val > mMaxVal)
        {
            val = mMaxVal;
        }
        if (val < mMinVal)
        {
            val = mMinVal;
        }
        // Sets the slider directly, so the slider's valueChangedFunc is not called; ValChanged
        // reports the value instead.
        slider.SetCurValue(val);
        this.inputText.txt = string.Empty + val;
        ValChanged(val);
    }

    protected virtual void handlerSliderTouchDown(bool val, Slider slider)
    {
        if (!Boo.Lang.Runtime.RuntimeServices.EqualityOperator(this.onSliderTouchDown, null))
        {
            this.onSliderTouchDown.Call(new object[] { val, slider });
        }
    }

    protected virtual void ValueChangedFuncForSlider(long v)
    {
        ValChanged(v);
        this.inputText.txt = string.Empty + v;
        this.inputText.setKeyboardTxt(string.Empty + v);
    }
}
