/*
 * A pane with an optional header loaded from a prefab. The header's home and purchase buttons call
 * back into this pane, which forwards them to the Action fields set by the owner. The home button
 * and HideAndClean both go through CloseMenu, which only invokes closeBtnClick, so closing here
 * neither hides nor destroys the pane by itself.
 */
using System;
using UnityEngine;

namespace fortress.Views.Common
{
    public class NGUIMenuPane : NGUIPaneBase
    {
        public bool haveMenuHead;
        public NGUIMenuHead.HomeButtonStatus homeButton;
        public GameObject menuHeadGoParent;

        private NGUIMenuHead mNGUIMenuHead;
        public NGUITouchSwitch touchCtrl;
        public Action closeBtnClick;
        public Action buyMiyinClick;
        public Action SODABtnClick;
        public Action<HashObject> buyMithrilCallBack;

        public String MenuName
        {
            get;
            set;
        }

        protected override void AwakeInit()
        {
            base.AwakeInit();
        }

        public void InitMenuHeadInfo(string titleTxt)
        {
            if (haveMenuHead)
            {
                InitMenuHead ();
                // InitMenuHead returns early if the header already exists, so calling this again
                // only re-runs the header's Init with the new title.
                mNGUIMenuHead.Init(titleTxt, homeButton);
            }
        }

        public void UpdateMenuHeadMithri()
        {
            // Needs the header to exist, which is only so once InitMenuHead has run through Init
            // or InitMenuHeadInfo with haveMenuHead true.
            mNGUIMenuHead.UpdateMithri ();
        }

        private void InitMenuHead()
        {
            if (mNGUIMenuHead != null) {
                return;
            }
            GameObject prefab = Resources.Load("Prefabs/NGUI/Component/NGUIMenuHead") as GameObject;
            if (menuHeadGoParent == null) {
                // Without a set parent, the header is added directly under this pane.
                menuHeadGoParent = this.gameObject;
            }
            GameObject menuHeadGo = NGUITools.AddChild(menuHeadGoParent, prefab);
            mNGUIMenuHead = menuHeadGo.GetComponent<NGUIMenuHead> ();
            // The lambdas read the Action fields at click time, so callbacks assigned after the
            // header is built still fire.
            mNGUIMenuHead.homeBtnClick = () => {
                this.CloseMenu();
            };

            mNGUIMenuHead.buyMiyinClick = () => {
                if (buyMiyinClick != null)
                {
                    buyMiyinClick();
                }
            };

            mNGUIMenuHead.SODABtnClick = () => {
                if (SODABtnClick != null)
                {
                    SODABtnClick();
                }
            };
        }

        public override void Init()
        {
            base.Init();
            if (haveMenuHead)
            {
                InitMenuHead();
            }
        }

		public virtual void CloseMenu()
		{
			if (closeBtnClick != null) {
				closeBtnClick ();
			}
		}

        public override void HideAndClean()
        {
            CloseMenu();
        }

        public override void CleanImmediately()
        {
            base.CleanImmediately();
        }

        bool mIsDisable = false;
        public void SetDisable(bool isDisable)
        {
            if (touchCtrl == null)
            {
                touchCtrl = GetComponent<NGUITouchSwitch>();
            }
            if (touchCtrl == null)
            {
                return;
            }

            // Repeated calls with the same value do nothing. Without a NGUITouchSwitch the call is
            // ignored and mIsDisable stays unchanged. The switch only gates the call, and input is
            // turned on and off through NGUIMediator.
            if (mIsDisable == isDisable)
            {
                return;
            }
            mIsDisable = isDisable;
            if (isDisable)
            {
                NGUIMediator.EnableNGUIInput(false);
            }
            else
            {
                NGUIMediator.EnableNGUIInput(true);
            }
        }

        public NGUIMenuHead GetMenuHead()
        {
            return mNGUIMenuHead;
        }

        public virtual bool OnBackButton()
        {
            return false;
        }

    }
}
