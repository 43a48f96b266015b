/*
 * Sets up the dialog for buying another world-boss challenge. A positive price shows the buy
 * button with the price and buy text; otherwise the dialog shows the OK button and the max-chances
 * text. mask2 is hidden each time the dialog is enabled and shown through EnableMask2.
 */
using UnityEngine;
using fortress.WorldBoss.VO;

namespace fortress.WorldBoss
{
	public class WorldBossConfirmPayChance : MonoBehaviour
	{
		public UILabel lbPrice;
		public UIButton btnBuyChance;
		public UIButton btnOK;
		public UILabel lbDescription;
		public GameObject mask2;
		
		private bool couldBuyChance = true;
		
		// Use this for initialization
		void Start ()
		{
		
		}
		
		// Update is called once per frame
		void Update ()
		{
		
		}
		void OnEnable ()
		{
			CancelMask2 ();
		}

		internal void InitializeByData (WorldBossEventData data)
		{
			int price = data.priceOfChallengeChance;
			// couldBuyChance is true for any price of 0 or more, though only a price above 0 shows
			// the buy button.
			couldBuyChance = price >= 0;
			if (price > 0) {
				EnableButton ();
				lbPrice.text = data.priceOfChallengeChance.ToString ();
				lbDescription.text = Data.getArString ("WorldBoss.BuyChanceDesc");
			} else {
				DisabledButton ();
				lbDescription.text = Data.getArString ("WorldBoss.MaxChanceDesc");
			}
		}

		internal void DisabledButton ()
		{
			btnBuyChance.gameObject.SetActive (false);
			btnOK.gameObject.SetActive (true);
		}

		internal void EnableButton ()
		{
			btnBuyChance.gameObject.SetActive (true);
			btnOK.gameObject.SetActive (false);
		}

		public void EnableMask2 ()
		{
			if (mask2 != null) {
				mask2.SetActive (true);
			}
		}
		
		public void CancelMask2 ()
		{
			if (mask2 != null) {
				mask2.SetActive	(false);
			}
		}
	}
}
