/*
 * Keeps a bounded whole number in sync across a slider, a text input and optional min and max
 * buttons. Dragging, typing, submitting and the buttons all end in SetNumber, which updates the
 * slider position, the input text and currentValue. currentValue raises onCurrentValueChanged only
 * on a real change. Init must run before use to set the range and the input validation. Awake
 * replaces the controls' callback lists with this class's handlers.
 */
using UnityEngine;
using System;

namespace fortress.Views.Common
{
    public class UiInputSlider : MonoBehaviour
    {

        [SerializeField]
        protected UIButton MaxButton;
        [SerializeField]
        protected UIButton MinButton;
        [SerializeField]
        protected UIInput Input;
        [SerializeField]
        protected UISlider Slider;

        long _maxValue;
        long _currentValue;
        long _minValue;
        long _len;

        public void Init(int minVal, int maxVal, UIInput.KeyboardType keyboardType)
        {
            Init(Convert.ToInt64(minVal), Convert.ToInt64(maxVal), keyboardType);
        }

        public void Init(long minVal, long maxVal, UIInput.KeyboardType keyboardType)
        {
            this._minValue = minVal;
            this._maxValue = maxVal;
            // The span, e.g. min 10 and max 110 give 100; zero means a single allowed value.
            this._len = _maxValue - _minValue;
            Input.keyboardType = keyboardType;
            Input.validation = UIInput.Validation.Integer;
            SetNumber(this._minValue);
        }

        public void SetDefaultNumber(int number)
        {
            // Passed on as is; only the input handlers clamp to the range.
            SetNumber(number);
        }

        public delegate void OnCurrentValueChanged(long value);
        public OnCurrentValueChanged onCurrentValueChanged;

        public long currentValue
        {
            get
            {
                return _currentValue;
            }
            private set
            {
                if (_currentValue != value)
                {
                    _currentValue = value;
                    if (onCurrentValueChanged != null)
                    {
                        onCurrentValueChanged(value);
                    }
                }
            }
        }

        public long GetCurrentVal()
        {
            return _currentValue;
        }

        protected void Awake()
        {
            // These assignments replace any delegates already in the lists rather than adding to
            // them.
            Slider.onChange = new System.Collections.Generic.List<EventDelegate>() { new EventDelegate(OnSliderChange) };
            Input.onChange = new System.Collections.Generic.List<EventDelegate>() { new EventDelegate(OnInputChange) };
            Input.onSubmit = new System.Collections.Generic.List<EventDelegate>() { new EventDelegate(OnInputSubmit) };
            UIEventListener.Get(Input.gameObject).onSelect = (GameObject go, bool isSelect) =>
            {
                // Losing focus is treated like submitting, so typed values are clamped and applied
                // either way.
                if (!isSelect)
                {
                    OnInputSubmit();
                }
            };

            if (MinButton != null)
                MinButton.onClick = new System.Collections.Generic.List<EventDelegate>() { new EventDelegate(OnMinButtonClick) };
            if (MaxButton != null)
                MaxButton.onClick = new System.Collections.Generic.List<EventDelegate>() { new EventDelegate(OnMaxButtonClick) };
        }

        private void OnMaxButtonClick()
        {
            SetNumber(_maxValue);
        }

        private void OnMinButtonClick()
        {
            SetNumber(_minValue);
        }

        private void OnInputSubmit()
        {
            long inputValue;
            if (long.TryParse(Input.value, out inputValue))
            {
                if (inputValue > _maxValue)
                {
                    inputValue = _maxValue;
                }
                else if (inputValue < _minValue)
                {
                    inputValue = _minValue;
                }
                SetNumber(inputValue);
            }
            else
            {
                // Text that does not parse as a long, including empty text, resets the value to
                // the minimum.
                SetNumber(_minValue);
            }
        }

        private void OnInputChange()
        {
            // An empty field is left alone while typing, so the user can clear it before entering
            // a new number.
            if (Input.value == string.Empty)
            {
                return;
            }
            long inputValue;
            if (long.TryParse(Input.value, out inputValue))
            {
                if (inputValue > _maxValue)
                {
                    inputValue = _maxValue;
                }
                else if (inputValue < _minValue)
                {
                    inputValue = _minValue;
                }
                SetNumber(inputValue);
            }
            else
            {
                Input.value = string.Empty;
                SetNumber(_minValue);
            }

        }

        public void OnSliderChange()
        {
            // Maps the slider fraction back to a value and truncates it, e.g. min 10, span 100 and
            // slider 0.257 give 35.
            SetNumber((long)(Slider.value * _len + _minValue));
        }

        private void SetNumber(long number)
        {
            if (_len == 0)
            {
                // With an empty span the value is pinned to the maximum and the slider to its end.
                currentValue = _maxValue;
                Slider.value = 1;
                Input.value = _maxValue.ToString();
            }
            else
            {
                long actualVal = number;
                // E.g. min 10, span 100 and number 35 give 0.25.
                float sliderValue = ((float)(actualVal - _minValue)) / ((float)_len);
                // The slider and the input are written only when they differ, so a change callback
                // they trigger carries the same value and ends without further writes.
                if (Mathf.Abs(Slider.value - sliderValue) >= float.Epsilon)
                {
                    Slider.value = sliderValue;
                }
                currentValue = actualVal;
                string current = actualVal.ToString(System.Globalization.CultureInfo.InvariantCulture);
                if (Input.value != current)
                {
                    Input.value = current;
                }
            }

        }



    }
}
