/*
 * Fills a confirmation popup for removing a jewel from a gear socket or unlocking a locked socket;
 * the serialized state chooses which. Init stores the slot index, slot value, owned token count
 * and gear view object, then runs the matching refresh; any other state leaves the popup
 * untouched. Removal costs come from the slot value and use the Rune token, while unlock costs
 * come from the slot index and use the Drill token. Both refreshes show the mithril cost and the
 * needed and owned tokens, and enable the token button only when owned tokens reach the need.
 */
using UnityEngine;
using Constant;
using System;

namespace fortress.Views.Jewel.Views
{
    public class JewelPopupRemoveUnlock : MonoBehaviour
	{
		//***********************
		//*	Member
		//***********************
		[SerializeField]
		private JewelSocketWidget.SocketState	state;
		[SerializeField]
		private UILabel							tokenCost;
		[SerializeField]
		private UILabel							tokenOwned;
		[SerializeField]
		private UILabel							mithrilCost;
		[SerializeField]
		private UIButton						tokenButton;
		[SerializeField]
		private NGUIWidgetArray					parameterLabelList;
		[SerializeField]
		private UISprite						tokenIcon;
		[SerializeField]
		private UILabel							tokenName;
		[SerializeField]
		private UILabel							tokenDesc;
		[SerializeField]
		private Color							tokenOwnedColor;
		[SerializeField]
		private Color							tokenOwnedColorInsufficient;

		private int								socketIndex			= 0;
		private int								socketValue			= 0;
		private int								tokenCount			= 0;
		
		private Models.Gear.GearViewObject		gearViewObject		= null;

		//***********************
		//*	Public Method
		//***********************
		public void Init(int slotIndex, int slotValue, int currentToken, Models.Gear.GearViewObject gvo) 
		{
			socketIndex = slotIndex;
			socketValue = slotValue;
			tokenCount = currentToken;
			gearViewObject = gvo;
			
			// Init only stores values for other states and refreshes nothing.
			if(state == JewelSocketWidget.SocketState.Embed)
			{
				RefreshRemoveView();
			}
			else if(state == JewelSocketWidget.SocketState.Locked)
			{
				RefreshUnlockView();
			}
		}
		
		//***********************
		//*	Private Method
		//***********************
		private void RefreshRemoveView()
		{
			// Removal prices depend on socketValue, the embedded jewel, not on the socket's
			// position.
			int tokenNeed = JewelCommonLogic.GetRemoveConsumerExpense(socketValue);
			// mithrilCost is written without a null check, so it must be assigned.
			mithrilCost.text = Convert.ToString(JewelCommonLogic.GetRemoveMithrilExpense(socketValue));
			
			if(tokenOwned != null)
			{
				tokenOwned.text = Convert.ToString(tokenCount);
				// The owned count turns to the insufficient colour only when below the need, e.g.
				// 2 owned with 3 needed.
				tokenOwned.color = tokenCount < tokenNeed ? tokenOwnedColorInsufficient : tokenOwnedColor;
				// Bold only when owned strictly exceeds the need; with 3 owned and 3 needed the
				// text stays normal while the button below is still enabled.
				tokenOwned.fontStyle = tokenNeed < tokenCount ? FontStyle.Bold : FontStyle.Normal;
			}
			
			if(tokenIcon != null)
			{
				// The sprite name is "i" followed by the Rune token's hash code; the same number
				// is the localize suffix for the name and description.
				tokenIcon.spriteName = "i" + Constant.JewelTokenId.Rune.GetHashCode();
			}
			
			if(tokenName != null)
			{
				NGUILocalize.TrySetLocalizeSuffix(tokenName, Convert.ToString(Constant.JewelTokenId.Rune.GetHashCode()));
			}
			
			if(tokenDesc != null)
			{
				NGUILocalize.TrySetLocalizeSuffix(tokenDesc, Convert.ToString(Constant.JewelTokenId.Rune.GetHashCode()));
			}
			
			if(tokenCost != null)
			{
				tokenCost.text = Convert.ToString(tokenNeed);
			}
			
			if(tokenButton != null)
			{
				tokenButton.isEnabled = tokenCount >= tokenNeed;
			}
			
			// Parameters are only set when a gear view object was passed to Init.
			if(gearViewObject != null && parameterLabelList != null)
			{
				string [] tmp = new string[6];
				// Slot 0 gets the jewel name and slot 1 the gear name; every widget in the list
				// gets the same array.
				tmp[0] = JewelCommonLogic.GetJewelName(socketValue);
				tmp[1] = gearViewObject.name;
				
				foreach(UIWidget w in parameterLabelList.allElements)
				{
					NGUILocalize.TrySetLocalizeParameters(w, tmp);
				}
			}
		}
		
		private void RefreshUnlockView()
		{
			// Unlock prices depend on socketIndex, the socket's position, rather than on what it
			// holds.
			int tokenNeed = JewelCommonLogic.GetUnlockConsumerExpense(socketIndex);
			mithrilCost.text = Convert.ToString(JewelCommonLogic.GetUnlockMithrilExpense(socketIndex));
			
			if(tokenOwned != null)
			{
				tokenOwned.text = Convert.ToString(tokenCount);
				tokenOwned.color = tokenCount < tokenNeed ? tokenOwnedColorInsufficient : tokenOwnedColor;
				tokenOwned.fontStyle = tokenNeed < tokenCount ? FontStyle.Bold : FontStyle.Normal;
			}
			
			if(tokenIcon != null)
			{
				// Same sprite and suffix scheme as removal, but with the Drill token.
				tokenIcon.spriteName = "i" + Constant.JewelTokenId.Drill.GetHashCode();
			}
			
			if(tokenName != null)
			{
				NGUILocalize.TrySetLocalizeSuffix(tokenName, Convert.ToString(Constant.JewelTokenId.Drill.GetHashCode()));
			}
			
			if(tokenDesc != null)
			{
				NGUILocalize.TrySetLocalizeSuffix(tokenDesc, Convert.ToString(Constant.JewelTokenId.Drill.GetHashCode()));
			}
			
			if(tokenButton != null)
			{
				tokenButton.isEnabled = tokenCount >= tokenNeed;
			}
			
			if(tokenCost != null)
			{
				tokenCost.text = Convert.ToString(tokenNeed);
			}
			
			if(parameterLabelList != null)
			{
				// The unlock text parameters are the needed count first and the owned count
				// second.
				string [] temp = new string[2];
				temp[0] = Convert.ToString(tokenNeed);
				temp[1] = Convert.ToString(tokenCount);
				
				foreach(UIWidget w in parameterLabelList.allElements)
				{
					NGUILocalize.TrySetLocalizeParameters(w, temp);
				}
			}
		}
	}
}
