/*
 * A two-text confirmation dialog whose layout is computed from a configurable height. Init wires
 * the confirm and cancel buttons to OnConfirm and OnCancel, and the close button straight to
 * HideAndClean. It also applies default texts and a height of 460. InitDialog then supplies the
 * title, both texts and the two actions. A cancel action that is still set runs whenever the
 * dialog is hidden, so closing without a button counts as a cancel.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace fortress.Views.Common
{
	public class Dialog_TwoContent : NGUIMenuPane 
	{
		[SerializeField]
		private UILabel titleLab;
		[SerializeField]
		private UILabel content1Lab;
		[SerializeField]
		private UILabel content2Lab;

		[SerializeField]
		protected UITexture bottomBgTex;
		[SerializeField]
		protected UISprite frameBgSp;

		[SerializeField]
		private UIButton confirmBtn;
		[SerializeField]
		private UILabel confirmBtnLab;
		[SerializeField]
		private UIButton cancelBtn;
		[SerializeField]
		private UILabel cancelBtnLab;
		[SerializeField]
		private UIButton closeBtn;

		[SerializeField]
		private bool isTwoContent = true;
		[SerializeField]
		protected int dialogHeight = 0;

		Action mOnConfrimAction;
		Action mOnCancelAction;

		public override void Init ()
		{
			base.Init();

			confirmBtn.onClick = new List<EventDelegate>(){new EventDelegate(OnConfirm)};
			cancelBtn.onClick = new List<EventDelegate>(){new EventDelegate(OnCancel)};
			// The close button bypasses OnCancel, but HideAndClean still runs any cancel action
			// that is set.
			closeBtn.onClick = new List<EventDelegate>(){new EventDelegate(this.HideAndClean)};

			InitDefaultConfigure();
		}
		
		public void InitDialog(string title, string content1, string content2, Action onConfirm, Action onCancel)
        {
            titleLab.text = title;

            content1Lab.text = content1;
            content2Lab.text = content2;

			this.mOnConfrimAction = onConfirm;
			this.mOnCancelAction = onCancel;
        }

		private void InitDefaultConfigure()
		{
			confirmBtnLab.text = NGUIMediator.GetLocalizedString("Common.OK_Button");
			cancelBtnLab.text = NGUIMediator.GetLocalizedString("Common.Cancel");
			SetDialogHeight(460);
		}

		public Dialog_TwoContent SetHaveTwoContent(bool haveTwoContent)
		{
			this.isTwoContent = haveTwoContent;
			// Two texts put content1 higher, at y 56, than a single text, at y 22. SetDialogHeight
			// applies the same rule.
			if(isTwoContent)
			{
				content1Lab.transform.localPosition = new Vector3(-264, 56, 0);
			}
			else
			{
				content1Lab.transform.localPosition = new Vector3(-264, 22, 0);
			}
			return this;
		}

		public Dialog_TwoContent SetDialogHeight(int height)
		{
			this.dialogHeight = height;
			// Positions are offsets from half the height, rounded up. A height of 460 gives 230,
			// which puts the title at y 182, content2 at -60, the buttons at -154 and the close
			// button at 184. A height of 461 gives 231.
			int halfHeight = Mathf.CeilToInt(height / 2.0f);
			titleLab.transform.localPosition = new Vector3(0, halfHeight - 48, 0);

			content2Lab.transform.localPosition = new Vector3(0, -halfHeight + 170, 0);

			if(isTwoContent)
			{
				content1Lab.transform.localPosition = new Vector3(-264, 56, 0);
			}
			else
			{
				content1Lab.transform.localPosition = new Vector3(-264, 22, 0);
			}

			// The frame sprite and bottom texture follow the height, for example 464 and 454 for a
			// height of 460.
			frameBgSp.height = height + 4;
			bottomBgTex.height = height - 6;

			confirmBtn.transform.localPosition = new Vector3(-144, -halfHeight + 76, 0);
			cancelBtn.transform.localPosition = new Vector3(144, -halfHeight + 76, 0);
			closeBtn.transform.localPosition = new Vector3(266, halfHeight - 44, 0);

			return this;
		}

		public Dialog_TwoContent SetConfirmBtnTxt(string text)
		{
			confirmBtnLab.text = text;
			return this;
		}
		public Dialog_TwoContent SetCancelBtnTxt(string text)
		{
			cancelBtnLab.text = text;
			return this;
		}


		public void OnConfirm()
		{
			// With no confirm action set, the click does nothing and the dialog stays open.
			if(mOnConfrimAction != null)
			{
				mOnConfrimAction();
				this.ClearDelegation();
				this.HideAndClean();
			}
		}

		public void OnCancel()
		{
			if(mOnCancelAction != null)
			{
				mOnCancelAction();
			}
			// Clearing before HideAndClean stops the cancel action from running twice.
			this.ClearDelegation();
			this.HideAndClean();
		}

		private void ClearDelegation()
		{
			mOnConfrimAction = null;
			mOnCancelAction = null;
		}
		
		public override void HideAndClean()
		{
			//有的菜单点击CLOSE按钮如果关闭了自己,回调可能会执行2次导致调用 HideAndClean 处理内存泄漏问题
			if(mOnCancelAction != null)
			{
				mOnCancelAction();
			}
			
			closeBtn.isEnabled = cancelBtn.isEnabled = confirmBtn.isEnabled = false;
			
			base.HideAndClean();
		}
		
		
		public override void Hide()
		{
			if(mOnCancelAction != null)
			{
				mOnCancelAction();
				mOnCancelAction = null;
			}
			base.Hide();
		}

	}
}
