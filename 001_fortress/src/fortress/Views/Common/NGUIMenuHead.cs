/*
 * Shows a menu header with a title, a home or back button, a gem count and a soda button. Awake
 * routes the home and buy clicks to the assignable callbacks, Init sets the title, sprites, gem
 * text and soda visibility, and Update refreshes the gem text about once per second.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace fortress.Views.Common
{
	public class NGUIMenuHead : MonoBehaviour
	{
		public enum HomeButtonStatus
		{
			Home,
			Back
		}

		/// <summary>
		/// Sprites come in normal/pressed pairs, one pair per HomeButtonStatus value, in enum
		/// order.
		/// </summary>
		private static readonly string[] buttonSpriteName = new string[]
		{
			"button_home_normal",
			"button_home_down",
			"button_back2_normal",
			"button_back2_down"
		};

		public UIButton homeBtn;

		public UIButton buyMiyinBtn;

		public NGUITextureButton soudaBtn;

		public UILabel miyinNumLab;

		public UILabel titleLab;

		public Action homeBtnClick;

		public Action buyMiyinClick;

		public Action SODABtnClick;

		private float mUpdateDelta;

		private void Awake()
		{
			// Replaces any onClick entries already on the button; the callback is checked at click
			// time, so it may be assigned after Awake.
			homeBtn.onClick = new List<EventDelegate>
			{
				new EventDelegate(delegate()
				{
					if (homeBtnClick != null)
					{
						homeBtnClick();
					}
				})
			};
			buyMiyinBtn.onClick = new List<EventDelegate>
			{
				new EventDelegate(delegate()
				{
					if (buyMiyinClick != null)
					{
						buyMiyinClick();
					}
				})
			};
		}

		private void Update()
		{
			this.mUpdateDelta += Time.deltaTime;
			if (mUpdateDelta >= 1f)
			{
				this.UpdateMithri();
				// Resetting to zero, not subtracting, drops the leftover fraction of a second.
				this.mUpdateDelta = 0f;
			}
		}

		public void OnClickSoda()
		{
			SODAImpl.Instance.OnBombClick();
		}

		public void Init(string titleTxt, NGUIMenuHead.HomeButtonStatus buttonStatus)
		{
			titleLab.text = titleTxt;
			if (homeBtn != null)
			{
				// Back (1) shifted left gives 2, so the sprites are entries 2 and 3.
				int spriteIndex = (int)buttonStatus << 1;
				homeBtn.normalSprite = buttonSpriteName[spriteIndex];
				homeBtn.pressedSprite = buttonSpriteName[spriteIndex + 1];
			}
			miyinNumLab.text = SELSARENPlayer.CurrentPlayer.Gems.ToString();
			if (SODAImpl.Instance.bombVisual)
			{
				NGUITools.SetActive(this.soudaBtn.gameObject, true);
			}
			else
			{
				NGUITools.SetActive(this.soudaBtn.gameObject, false);
			}
		}

		public void UpdateMithri()
		{
			miyinNumLab.text = SELSARENPlayer.CurrentPlayer.Gems.ToString();
		}
	}
}
