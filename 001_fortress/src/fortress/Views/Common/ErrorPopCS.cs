/*
 * A one-button error popup whose setters can be chained. Init routes the close button to ClickOK
 * and sets the localized OK text, so both buttons lead to HideAndClean.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace fortress.Views.Common
{
    public class ErrorPopCS : NGUIMenuPane
    {
        [SerializeField]
        protected UILabel contentLab;
        [SerializeField]
        protected UILabel okBtnLab;
        [SerializeField]
        protected UIButton closeBtn;
        [SerializeField]
        protected UIButton okBtn;

        public Action OkDelegation;
        public override void Init()
        {
            base.Init();
            closeBtn.onClick = new List<EventDelegate>() { new EventDelegate(delegate()
            {
                ClickOK();
            }
            ) };
            SetBtnText(NGUIMediator.GetLocalizedString("Common.OK_Button"));
        }

        public ErrorPopCS SetContent(string content)
        {
            contentLab.text = content;
            return this;
        }

        public ErrorPopCS SetHeight(int height)
        {
            return this;
        }

        public ErrorPopCS SetBtnText(string text)
        {
            okBtnLab.text = text;
            return this;
        }

        public void ClickOK()
        {
            HideAndClean();
        }

        public override void HideAndClean()
        {
            // Disabling both buttons before the base hide means a quick second tap does not start
            // another close.
            okBtn.isEnabled = closeBtn.isEnabled = false;
            base.HideAndClean();
        }
    };
}
