/*
 * Shows one purchasable gem package in a payment list. SetData stores a PaymentElement, draws its
 * currency as digit sprites, picks a badge from saleType and fills the price and bonus labels.
 * BuyProduct later passes that same element to the payment implementation after a short delay.
 */
using System;
using UnityEngine;
using Models.Payments;
using fortress.Views.Common;

namespace fortress.Payments {
	public class BasicItem : NGUIScrollViewItem
	{
		[SerializeField]
		GemsNum gemsNumPrefab;
		[SerializeField]
		UISprite gem0;
		[SerializeField]
		UISprite mithril;
		[SerializeField]
		UITexture popular;	
		[SerializeField]
		UILabel popularTxt;	
		[SerializeField]
		UITexture bestBg;
		[SerializeField]
		UILabel bestTxt;	
		[SerializeField]
		UILabel priceLabel;
		[SerializeField]
		UILabel discountDesc;
		
		/// <summary>
		/// Local position of the last digit drawn; it carries from one digit to the next and then
		/// places the mithril sprite.
		/// </summary>
		UnityEngine.Vector3 v3 = UnityEngine.Vector3.zero;
		PaymentElement pe;
		/// <summary>
		/// Set by the owner; InvokeBuyProduct installs it as the current menu's purchase callback.
		/// </summary>
		public Action<HashObject> UpdateScrollViewData = null;
		private IPaymentOffer paymentOffer = null;
		private IPaymentOffer PaymentOfferObject
		{
			get
			{
				if(paymentOffer == null)
				{
					Type type = Global.GetType("Assembly-UnityScript.PaymentOfferJsImpl");
					if(type != null)
					{
						object obj = Activator.CreateInstance(type);
						if(obj != null)
						{
							paymentOffer = (IPaymentOffer)obj;
						}
					}	
				}
				return paymentOffer;
			}					
		}		
		
		override protected void OnDataChanged()
		{
		}
		
		override public int CompareTo(NGUIScrollViewItem other)
		{
			return 0;
		}

		public void SetData(PaymentElement ele)
		{
			pe = ele;
			InitGemsNum(pe.currency);
			// saleType 1 shows the popular badge, 2 and 3 show the best badge, and any other value
			// shows neither.
			switch (pe.saleType)
			{
				case 1:
					NGUITools.SetActive(popular.gameObject, true);
					NGUITools.SetActive(popularTxt.gameObject, true);
					NGUITools.SetActive(bestBg.gameObject, false);
					NGUITools.SetActive(bestTxt.gameObject, false);
					break;
				case 2:
				case 3:
					NGUITools.SetActive(bestBg.gameObject, true);
					NGUITools.SetActive(bestTxt.gameObject, true);
					NGUITools.SetActive(popular.gameObject, false);
					NGUITools.SetActive(popularTxt.gameObject, false);
					break;
				default:
					NGUITools.SetActive(bestTxt.gameObject, false);
					NGUITools.SetActive(bestBg.gameObject, false);
					NGUITools.SetActive(popularTxt.gameObject, false);
					NGUITools.SetActive(popular.gameObject, false);
					break;
			}
			priceLabel.text = pe.price;
			discountDesc.text = pe.bonusDescription;
		}

		/// <summary>
		/// The first digit reuses gem0. Each further digit is a new GemsNum copy parented to this
		/// item, placed 41 units right of the previous digit and drawn at depth 2001. The mithril
		/// sprite then goes 80 units right of the last digit. For example, 1500 puts digits at x,
		/// x+41, x+82 and x+123, and mithril at x+203.
		/// </summary>
		void InitGemsNum(int gemsNum)
		{
			String gemsStr = gemsNum.ToString();
			var length = gemsStr.Length;
			for(var i = 0; i < length; i++)
			{
				var digit = gemsStr[i].ToString();
				if (i == 0)
				{
					SingletonMonoBehaviour<IconSpriteManager>.Instance.SetIconSprite(gem0, "g" + (digit));
					v3 = gem0.transform.localPosition;
				}else{					
					GemsNum gemsNumIcon = UnityEngine.Object.Instantiate(gemsNumPrefab) as GemsNum;
					gemsNumIcon.transform.parent = this.transform;
					gemsNumIcon.transform.localPosition = new UnityEngine.Vector3(v3.x + 41, v3.y, v3.z);
					gemsNumIcon.transform.localScale = new UnityEngine.Vector3(1, 1, 1);
					SingletonMonoBehaviour<IconSpriteManager>.Instance.SetIconSprite(gemsNumIcon.spr, "g"+ (digit));
					gemsNumIcon.spr.depth = 2001;
					v3 = gemsNumIcon.transform.localPosition;
				}
			}
			UnityEngine.Vector3 v = mithril.transform.localPosition;
			v.x = v3.x + 80;
			mithril.transform.localPosition = v;
		}
		
		public void BuyProduct()
		{
			// Runs InvokeBuyProduct 0.3 seconds later through Unity's Invoke, which finds the
			// method by its name string, so the two names must match.
			Invoke("InvokeBuyProduct", 0.3f);
		}

		public void InvokeBuyProduct()
		{
			NGUIMenuPane cur = MenuMgrCS.getInstance().GetCurNGUIMenu();
			cur.buyMithrilCallBack = UpdateScrollViewData;
			PaymentOfferObject.BuyProduct(pe);
		}
	}
}
