// Stand-in for the analytics and commerce SDK: the engine object that the game's class derives from,
// and the transaction data that it logs. No service is there: the player is never signed in, no
// revenue or reward is sent, and the SDK's in-game button reports itself hidden on the next frame.
using System;
using System.Collections;
using UnityEngine;

namespace Kabam {
    public class KabamTransactionData {
        public string PackageName { get; set; }
        public string OrderId { get; set; }
        public string ProductId { get; set; }
        public string DeveloperPayload { get; set; }
        public string PurchaseTime { get; set; }
        public string PurchaseState { get; set; }
        public string PurchaseToken { get; set; }
    }

    public abstract class KabamSODA : MonoBehaviour {
        string clientId, serviceUrl;

        // The SDK's messages to the game.
        protected abstract void SODAOnReward(string message);
        protected abstract void SODAOnVisibilityChange(string message);
        protected abstract void SODAOnCertificateExpired(string message);

        public void SODAConfig(string clientId, string mobileKey, string serviceUrl, bool logging) {
            this.clientId = clientId;
            this.serviceUrl = serviceUrl;
        }

        public void SODAInit() {
            Debug.Log("Analytics SDK: service at " + serviceUrl + " not available for client " + clientId);
            StartCoroutine(Hidden());
        }

        // Without the service the player stays signed out.
        public void SODALogin(string playerId, string certificate, string optional1, string optional2) {
            Debug.Log("Analytics SDK: sign-in of " + playerId + " not available");
        }

        public void SODAStartGUI() {
            Debug.Log("Analytics SDK: GUI not available");
            StartCoroutine(Hidden());
        }

        public void SODALogRevenue(KabamTransactionData data) {
            Debug.Log("Analytics SDK: revenue of order " + data.OrderId + " (" + data.ProductId + ") not sent: service not available");
        }

        public void SODAFulfillReward(string transactionId) {
            Debug.Log("Analytics SDK: reward " + transactionId + " not fulfilled: service not available");
        }

        IEnumerator Hidden() {
            yield return null;
            SODAOnVisibilityChange("{\"visible\":false}");
        }
    }
}
