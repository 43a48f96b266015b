using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Kabam;
using JsonFx.Json;

namespace fortress
{
	/// <summary>
	/// This is a singleton based GameObject represeting the KabamSODA game object 
	/// wrapper.
	/// </summary>
	public class SODAImpl : KabamSODA
	{
		//--------------------------------------
		// Public Static Properteis
		//--------------------------------------

		// This is truly public but is just a standard Unity singleton format
		public static SODAImpl Instance
		{
			get
			{
				
				// Created on first access. Awake also claims _instance, so an instance placed in a
				// scene that wakes first becomes the singleton.
				if(_instance==null)
				{
					GameObject go = new GameObject("KabamSoda");
					_instance = go.AddComponent<SODAImpl>();
				}
				return _instance;
			}
		}
		
		//--------------------------------------
		// Public Properteis
		//--------------------------------------
		
		public bool bombVisual
		{
			get{ return _bombVisual; }
		}
		
		public string playerId
		{
			get{ return _playerId; }
			set{ _playerId = value; }
		}
		
		public string purchaseData
		{
			get{ return _purchaseData; }
			set{ _purchaseData = value; }
		}
		
		//--------------------------------------
		// Private Instance Variables
		//--------------------------------------
		
		private string					_playerId;
		private bool					_bombVisual;
		private string 					_purchaseData;
		static Dictionary<string, int>  mh;
		
		//--------------------------------------
		// Private Static Instance Variables
		//--------------------------------------
		
		// MainSingletonObject instance
		
		private string gameCurrency = string.Empty;
		private static SODAImpl			_instance;
		
		
		//--------------------------------------
		// MonoBehaviour Methods
		//--------------------------------------
		
		
		private void Awake()
		{
			Debug.Log ("Soda Awake");
			
			// A later instance doesn't replace the first but is still kept across scene loads.
			if(_instance==null)
				_instance = this;
			
			DontDestroyOnLoad(gameObject);
			
			// Runs on every Awake through the Android Java bridge.
			this.IncreaseLogging();
		}
		
		void Update ()
		{
		}
		
		public void OnBombClick()
		{
			this.SODAStartGUI();
		}
		
		//--------------------------------------
		// Init/Config
		//--------------------------------------
		
		// Call this Init with your developer information once as soon as possible
		public void Init(string clientId, string mobileKey, string wskeUrl)
		{
			// Config must come before SODAInit.
			this.SODAConfig(clientId, mobileKey, wskeUrl, false);


			this.SODAInit();

		}

		/// <summary>
		/// Sets the Apache HTTP and wire loggers to FINEST through java.util.logging.
		/// </summary>
		public void IncreaseLogging() {
			AndroidJavaClass levelClass = new AndroidJavaClass("java.util.logging.Level");
			AndroidJavaObject FINEST = levelClass.CallStatic<AndroidJavaObject>("parse", "FINEST");

			AndroidJavaClass logManager = new AndroidJavaClass("java.util.logging.Logger");
			AndroidJavaObject httpWireLogger = logManager.CallStatic<AndroidJavaObject>("getLogger", "org.apache.http.wire");


			httpWireLogger.Call("setLevel", FINEST);

			AndroidJavaObject httpLogger = logManager.CallStatic<AndroidJavaObject> ("getLogger","org.apache.http");
			httpLogger.Call ("setLevel", FINEST);
		}
		
		//--------------------------------------
		// Receiver Methods - Analytics Example
		//--------------------------------------
		
		public void PurchaseVerified(string purchaseData)
		{
			// Every key read below must be present, or the Dictionary indexer throws
			// KeyNotFoundException.
			Dictionary<string, string> tData = JsonReader.Deserialize<Dictionary<string, string>>(purchaseData);
			
			KabamTransactionData  kabamTD = new KabamTransactionData();
			kabamTD.PackageName = tData["packageName"];
			kabamTD.OrderId = tData["orderId"];
			kabamTD.ProductId = tData["productId"];
			kabamTD.DeveloperPayload = tData["developerPayload"];
			kabamTD.PurchaseTime = tData["purchaseTime"];
			kabamTD.PurchaseState = tData["purchaseState"];
			kabamTD.PurchaseToken = tData["purchaseToken"];
			
			SODALogRevenue(kabamTD);
		}
		
		//--------------------------------------
		// Receiver Methods - Rewards Example
		//--------------------------------------
		
		// Define what do you want to do when a SODA reward was redeemed.
		// You should normally shoudl not give the reward because you are
		// giving your reward in your server side call back.  The message only
		// informs your client side code that a reward was redeemed
		protected override void SODAOnReward(string message)
		{
			Debug.Log("Kabam SODA Reward Redeemed");
			
			Dictionary<string, string> tData = JsonReader.Deserialize<Dictionary<string, string>>(message);
			
			string playerSignature = tData["signature"];
			string playerReceipt = tData["receipt"];
			
			// Signature and receipt only decide whether the request is sent. The whole message is
			// posted as the receipt.
			if(!string.IsNullOrEmpty(playerSignature) && !string.IsNullOrEmpty(playerReceipt))
			{
				
				string playerId = Datas.instance().tvuid().ToString();
				string accessToken = Datas.instance().getAccessToken();
				string serverId = Datas.instance().worldid().ToString();

				string baseUrl = SELSARENNet.getSelectedServer ();
				
				string url = baseUrl + "loyaltyRedemption.php";

				
				WWWForm form = new WWWForm();
				form.AddField("user_id", playerId);
				form.AddField("server_id", serverId);
				form.AddField("access_token", accessToken);
				form.AddField("receipt", message);

				WWW www = new WWW (url, form);
				// The tag string must match a case in WaitForRequest, or the response is ignored.
				StartCoroutine(WaitForRequest(www, "redemptionComplete"));

			}
		}
		
		//--------------------------------------
		//
		//--------------------------------------
		private IEnumerator WaitForRequest(WWW www, string responseType)
		{
			yield return www;
			
			// On error the response is only logged and nothing is dispatched.
			if (www.error == null)
			{
				switch(responseType)
				{
				case "redemptionComplete":
					this.redemptionComplete(www.text);
					break;
				case "refreshCertificate":
					this.refreshComplete(www.text);
					break;
				}
			} else {
				Debug.Log("SODA "+responseType+" error: "+www.error);
			}
		}
		
		
		//--------------------------------------
		//
		//--------------------------------------

		private void redemptionComplete(string response)
		{
			Dictionary<string, string> redemptionData = JsonReader.Deserialize<Dictionary<string, string>>(response);
			
			// "success" arrives as a string, hence bool.Parse. The reward is fulfilled only when
			// success is true and a transactionId is present.
			bool success = bool.Parse(redemptionData["success"]);
			string transactionId = redemptionData.ContainsKey("transactionId") ? redemptionData["transactionId"] : null;
			
			if(success && !string.IsNullOrEmpty(transactionId))
			{
				SODAFulfillReward(transactionId);
				// Update Player Currency 
				string playerRubies = redemptionData.ContainsKey("player_rubies") ? redemptionData["player_rubies"] : null;
				int ruby = int.Parse(playerRubies);
				// The new balance is pushed to the menu manager after fulfilment.
				UpdateGems(ruby);
			}
		}
		
		// Update player currency
		public void UpdateGems(int gems)
		{
			GameObject gUI = GameObject.Find("MenuMgr");
			// Requires an active object named "MenuMgr" with a SODAUpdateGems receiver.
			gUI.SendMessage("SODAUpdateGems", gems);

		}
		
		// The visibility of the SODA in-game button
		
		protected override void SODAOnVisibilityChange(string message)
		{
			Debug.Log("Kabam SODA Visibility Changed: " + message);
			
			Dictionary<string, bool> tData = JsonReader.Deserialize<Dictionary<string, bool>>(message);
			
			// Cached for bombVisual.
			_bombVisual = tData["visible"];
		}
		
		// Define what do you want to do when the player certificates expires
		// Usually you should call the SDK login method with a freshly pulled
		// player certificate from your server.
		
		protected override void SODAOnCertificateExpired(string message)
		{
			Debug.Log("Kabam SODA Player Certificate Expired: " + message);
			// An expired certificate triggers a fetch of a new one. refreshComplete then signs in
			// again with it.
			this.RefreshCertificate();
		}
		
		private void RefreshCertificate()
		{
			
			string playerId = Datas.instance().tvuid().ToString();
			string accessToken = Datas.instance().getAccessToken();
			string serverId = Datas.instance().worldid().ToString();
			string baseUrl = SELSARENNet.getSelectedServer();
			string url = baseUrl + "refreshPlayerCertificate.php";

			WWWForm form = new WWWForm();
			form.AddField("user_id", playerId);
			// Unlike redemption, no server_id is sent.
			form.AddField("access_token", accessToken);
			
			WWW www = new WWW(url, form);
			StartCoroutine(WaitForRequest(www, "refreshCertificate"));
		}


		private void refreshComplete(string response)
		{
			Dictionary<string, string> refreshData = JsonReader.Deserialize<Dictionary<string, string>>(response);

			string playerId = Datas.instance().tvuid().ToString();
			string playerCertificate = refreshData["playerCertificate"]; 

			
			// Sign-in happens only with both a player id and a certificate.
			if(!string.IsNullOrEmpty(playerId) && !string.IsNullOrEmpty(playerCertificate))
			{
				this.SODASignin(playerId, playerCertificate);
			}
		}

		//--------------------------------------
		//
		//--------------------------------------
		
		public void SODASignin(string playerNaid, string certificate)
		{
			// Keep the player NAID for SODA core to use when certificates
			// expire.
			playerId = playerNaid;

			// SODALogin will trigger login with all the info it needs to
			// login.  Also all the optional fields should be present and
			// empty to emphasize the optional nature of the fields.
			this.SODALogin(playerNaid, certificate, null, null);
		}
		
		
	}
}
