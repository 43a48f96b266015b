/*
 * A confirmation popup that shows a texture above its buttons. Its setters return the dialog, so
 * calls can be chained. Init wires the close button to ClickCancel and sets localized default
 * texts. ClickOK and ClickCancel each run their own callback, drop both callbacks and hide the
 * pane. HideAndClean and Hide run a cancel callback that is still set, so any close that did not
 * come through a click counts as a cancel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace fortress.Views.Common
{
    public class ConfirmDialogWithTex : NGUIMenuPane
    {
        [SerializeField]
        protected UILabel contentLab;
		[SerializeField]
		protected UITexture mainTex;
        [SerializeField]
        protected UILabel leftBtnLab;
        [SerializeField]
        protected UILabel rigthBtnLab;
        [SerializeField]
        protected UIButton closeBtn;
        [SerializeField]
        protected UISprite leftBtnSp;
        [SerializeField]
        protected UISprite rightBtnSp;
        [SerializeField]
        protected UIButton okBtn;
        [SerializeField]
        protected UIButton cancelBtn;

        public Action OkDelegation;
        public Action CancelDelegation;
        public override void Init()
        {
            base.Init();
            closeBtn.onClick = new List<EventDelegate>() { new EventDelegate(delegate()
            {
                ClickCancel();
            }
            ) };
            SetLeftBtnText(NGUIMediator.GetLocalizedString("Common.OK_Button"));
            SetRightBtnText(NGUIMediator.GetLocalizedString("Common.Cancel"));
        }

		public ConfirmDialogWithTex SetContent(string content)
        {
            contentLab.text = content;
            return this;
        }

		public ConfirmDialogWithTex SetMainTex(Texture tex)
		{
			mainTex.mainTexture = tex;
			return this;
		}

		public ConfirmDialogWithTex SetHeight(int height)
        {
            return this;
        }

		public ConfirmDialogWithTex SetLeftBtnText(string text)
        {
            leftBtnLab.text = text;
            return this;
        }


		public ConfirmDialogWithTex SetRightBtnText(string text)
        {
            rigthBtnLab.text = text;
            return this;
        }

		public ConfirmDialogWithTex HaveRightBtn(bool have)
        {
            if (have)
            {
                //TO LEFT
                NGUITools.SetActive(cancelBtn.gameObject, true);
                // With both buttons shown, they sit at x -144 and 144 and y -180, lower than in
                // the dialog without a texture. With only OK shown, it is centred at x 0.
                okBtn.transform.localPosition = new Vector3(-144, -180, 0);
                cancelBtn.transform.localPosition = new Vector3(144, -180, 0);
            }
            else
            {
                //TO MIDDLE
                NGUITools.SetActive(cancelBtn.gameObject, false);
                okBtn.transform.localPosition = new Vector3(0, -180, 0);
                cancelBtn.transform.localPosition = new Vector3(144, -180, 0);
            }
            return this;
        }

		public ConfirmDialogWithTex HaveCloseBtn(bool have)
        {
            NGUITools.SetActive(closeBtn.gameObject, have);
            return this;
        }

		public ConfirmDialogWithTex SetBtnDimensions(int width, int height)
        {
            leftBtnSp.SetDimensions(width, height);
            rightBtnSp.SetDimensions(width, height);
            return this;
        }

        public void ClickOK()
        {
            if (OkDelegation != null)
            {
                OkDelegation();
            }
            // Both callbacks are cleared before hiding, so the cancel callback in HideAndClean
            // does not run after OK.
            ClearDelegation();
            HideAndClean();
        }

        public void ClickCancel()
        {

            if (CancelDelegation != null)
            {
                CancelDelegation();
            }
            // Once the callbacks are cleared, HideAndClean finds no cancel callback, so the
            // callback runs once per click.
            ClearDelegation();
            HideAndClean();
        }

        private void ClearDelegation()
        {
            OkDelegation = null;
            CancelDelegation = null;
        }

        public override void HideAndClean()
        {
            //有的菜单点击CLOSE按钮如果关闭了自己,回调可能会执行2次导致调用 HideAndClean 处理内存泄漏问题
            if (CancelDelegation != null)
            {
                CancelDelegation();
            }
            // Disabling all three buttons stops a second click from reaching the callbacks during
            // the close.
            closeBtn.isEnabled = cancelBtn.isEnabled = okBtn.isEnabled = false;

            base.HideAndClean();
        }


        public override void Hide()
        {
            if (CancelDelegation != null)
            {
                CancelDelegation();
                // The callback is set to null so that a later HideAndClean cannot run it again.
                CancelDelegation = null;
            }
            base.Hide();
        }
    };
}
