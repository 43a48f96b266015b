/*
 * Menu pane that lists reward chests taken from a "reward" hash passed in on initialisation. Each
 * entry becomes a ChestInfo added to the scroll view. The same entries are also registered as
 * items through GUICommon. Both close actions pop this pane from the menu manager.
 */
using UnityEngine;
using fortress.Views.Common;
using fortress.Models.OfferTool;

namespace fortress.Payments {
public class RewardChestInfo : NGUIMenuPane {
	[SerializeField] private	NGUIScrollView	list;
	private IPaymentOffer	paymentOffer;

	/// <summary>
	/// The payment offer is created lazily by reflection from a type name. It stays null if the
	/// type or the instance can't be produced.
	/// </summary>
	private IPaymentOffer PaymentOfferObject {
		get {
			if (paymentOffer == null) {
				System.Type t = Global.GetType("Assembly-UnityScript.PaymentOfferJsImpl");
				if(t != null)
				{
					System.Object obj  = System.Activator.CreateInstance(t);
					if(obj != null)
					{
                        paymentOffer = (IPaymentOffer)obj;
					}
				}
			}
			return paymentOffer;
		}
	}

	protected override void OnInitWithData(System.Object param)
	{
		HashObject hash = param as HashObject;
		HashObject reward = hash["reward"];
		int idx = 1;
		// Each key is read as the chest level. Its value holds the item id at index 0 and a count
		// at index 1.
		foreach(string key in reward.Keys)
		{
			object[] item = Global.GetObjectValues(reward[key]);
			ChestInfo chest = new ChestInfo();
			chest.id = Global.INT32(item[0]);
			chest.lv = Global.INT32(key);
			int itemCount = Global.INT32(item[1]);
			SingletonMonoBehaviour<GUICommon>.Instance.AddItem(chest.id, itemCount);
			// Positions start at 1 and follow the order in which the keys are enumerated. The item
			// view reads them to shade alternate rows.
			chest.position = idx;
			idx ++;
			list.AddAndReset(chest);
		}
	}

	public void CloseWindow()
	{
		MenuMgrCS.getInstance().PopNGUIMenuPane();
	}

	public void OpenMyItemMenu() {
		MenuMgrCS.getInstance().PopNGUIMenuPane();
		SingletonMonoBehaviour<GUICommon>.Instance.OpenMyItemMenu ();
	}
	
}
}
