// Stand-in for the store purchase SDK: AmazonIAP starts requests and AmazonIAPManager, an engine object
// of the SDK's own, raises their answers on the next frame. No store is there: an item data request
// fails and a purchase fails, unless a test's own call (AmazonIAP.PayNextPurchaseForTest) pays the next one.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AmazonItem {
    public string sku;
}

public class AmazonReceipt {
    public string type, token, sku;

    public AmazonReceipt(Hashtable receipt) {
        type = receipt["type"] as string;
        token = receipt["token"] as string;
        sku = receipt["sku"] as string;
    }

    public override string ToString() => "<AmazonReceipt> type: " + type + ", sku: " + sku + ", token: " + token;
}

public static class AmazonIAP {
    // Only a test calls this: the next purchase request is paid, by this user; later ones fail again.
    // The pay is kept on the SDK's engine object, so EngineHost.Reset() drops one that was not used.
    public static void PayNextPurchaseForTest(string userId) => AmazonIAPManager.Instance.paidUser = userId;

    public static void initiateItemDataRequest(string[] skus) => AmazonIAPManager.Answer(AmazonIAPManager.ItemDataRequestFailed);

    public static void initiatePurchaseRequest(string sku) {
        var store = AmazonIAPManager.Instance;
        string user = store.paidUser;
        store.paidUser = null;
        if (user == null) {
            AmazonIAPManager.Answer(() => AmazonIAPManager.PurchaseFailed("FAILED"));
            return;
        }
        var receipt = new AmazonReceipt(new Hashtable { { "type", "CONSUMABLE" }, { "token", Guid.NewGuid().ToString("N") }, { "sku", sku } });
        AmazonIAPManager.Answer(() => AmazonIAPManager.PurchaseSuccessful(user, receipt));
    }
}

public class AmazonIAPManager : MonoBehaviour {
#pragma warning disable CS0067 // the events that no request of the game's calls for are never raised
    public static event Action itemDataRequestFailedEvent;
    public static event Action<List<string>, List<AmazonItem>> itemDataRequestFinishedEvent;
    public static event Action<string> purchaseFailedEvent;
    public static event Action<AmazonReceipt> purchaseSuccessfulEvent;
    public static event Action purchaseUpdatesRequestFailedEvent;
    public static event Action<List<string>, List<AmazonReceipt>> purchaseUpdatesRequestSuccessfulEvent;
    public static event Action<bool> onSdkAvailableEvent;
    public static event Action<string> onGetUserIdResponseEvent;
#pragma warning restore CS0067

    static AmazonIAPManager instance;
    readonly List<Action> answers = new List<Action>();
    internal string paidUser;

    internal static AmazonIAPManager Instance {
        get {
            if (instance == null) {
                var go = new GameObject("Store SDK");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<AmazonIAPManager>();
            }
            return instance;
        }
    }

    internal static void Answer(Action raise) => Instance.answers.Add(raise);

    void Update() {
        var due = answers.ToArray();
        answers.Clear();
        foreach (var raise in due) raise();
    }

    internal static void ItemDataRequestFailed() => itemDataRequestFailedEvent?.Invoke();
    internal static void PurchaseFailed(string reason) => purchaseFailedEvent?.Invoke(reason);
    // A paid purchase: the store names its user, then hands over the receipt.
    internal static void PurchaseSuccessful(string userId, AmazonReceipt receipt) {
        onGetUserIdResponseEvent?.Invoke(userId);
        purchaseSuccessfulEvent?.Invoke(receipt);
    }
}
