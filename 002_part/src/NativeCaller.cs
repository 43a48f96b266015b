using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The bridge to the device's own code (store, game services, push, ad and tracking services,
/// the native input box): each call goes to the game's activity through the engine's Java bridge,
/// and the device's answers come back from it. What the engine answers itself (memory, opening
/// a page) and currency signs (the runtime's region data) are answered here.
/// </summary>
public class NativeCaller
{
	private static NativeCaller instance;

	private AndroidJavaObject activity;

	public NativeCaller()
	{
		AndroidJavaClass player = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		activity = player.GetStatic<AndroidJavaObject>("currentActivity");
	}

	public static NativeCaller getInstance()
	{
		if (instance == null)
			instance = new NativeCaller();
		return instance;
	}

	#region store

	/// <summary>
	/// Starts a purchase; the store answers later through GameMain's paymentOk, paymentCancel or
	/// paymentError.
	/// </summary>
	public virtual void BuyAppProduct(string productId, string userId)
	{
		activity.Call("BuyAppProduct", productId, userId);
	}

	/// <summary>
	/// Asks the store for the purchases it still holds, to be verified again.
	/// </summary>
	public virtual void GetPurchase()
	{
		activity.Call("GetPurchase");
	}

	public virtual void ItunesCheckPackages()
	{
		activity.Call("ItunesCheckPackages");
	}

	/// <summary>
	/// Tells the store that a purchase is granted, so it is not handed over again.
	/// </summary>
	public virtual void Confirm(string id)
	{
		activity.Call("Confirm", id);
	}

	public virtual bool IsSupportV3()
	{
		return activity.Call<bool>("IsSupportV3");
	}

	public virtual double GetCents(string productId)
	{
		return activity.Call<double>("GetCents", productId);
	}

	public virtual string GetNames(string productId)
	{
		return activity.Call<string>("GetNames", productId);
	}

	/// <summary>
	/// The store's own price text of the product; without one, the given price after the
	/// currency's sign.
	/// </summary>
	public virtual string GetAndroidPriceFromGoogle(string productId, string price, string currency)
	{
		string storePrice = activity.Call<string>("GetAndroidPriceFromGoogle", productId, price, currency);
		if (!string.IsNullOrEmpty(storePrice))
			return storePrice;
		return GetCurrencySign(currency) + price;
	}

	/// <summary>
	/// The sign of a currency by its ISO code ("USD" gives "$", "EUR" gives "€"); the code itself
	/// when no region uses it.
	/// </summary>
	public virtual string GetCurrencySign(string currency)
	{
		foreach (CultureInfo culture in CultureInfo.GetCultures(CultureTypes.SpecificCultures))
		{
			RegionInfo region = new RegionInfo(culture.Name);
			if (region.ISOCurrencySymbol == currency)
				return region.CurrencySymbol;
		}
		return currency;
	}

	#endregion

	#region game services

	public virtual void AuthehticatLocalUser()
	{
		activity.Call("AuthehticatLocalUser");
	}

	public virtual bool IsSignInGameServices()
	{
		return activity.Call<bool>("IsSignInGameServices");
	}

	public virtual void LogoutGameServices()
	{
		activity.Call("LogoutGameServices");
	}

	public virtual string GetGoogleAccountName()
	{
		return activity.Call<string>("GetGoogleAccountName");
	}

	public virtual void ShowLeaderboard()
	{
		activity.Call("ShowLeaderboard");
	}

	public virtual void ShowAchievements()
	{
		activity.Call("ShowAchievements");
	}

	public virtual void ShowGameCenterLeaderboards()
	{
		activity.Call("ShowGameCenterLeaderboards");
	}

	public virtual void ShowGameCenterChallenges()
	{
		activity.Call("ShowGameCenterChallenges");
	}

	public virtual void SubmitScore(string boardId, long score)
	{
		activity.Call("SubmitScore", boardId, score);
	}

	public virtual void UnlockAchievement(string id)
	{
		activity.Call("UnlockAchievement", id);
	}

	#endregion

	#region tracking, ads and push

	public virtual void WeltevelLogin(string tvuid, string platform)
	{
		activity.Call("WeltevelLogin", tvuid, platform);
	}

	public virtual void RoleLogin(string tvuid, string worldId, int level)
	{
		activity.Call("RoleLogin", tvuid, worldId, level);
	}

	public virtual void RoleLogout(string tvuid)
	{
		activity.Call("RoleLogout", tvuid);
	}

	public virtual void SetRoleLevel(int level, string tvuid)
	{
		activity.Call("SetRoleLevel", level, tvuid);
	}

	public virtual void RechangeFinished(string transactionId, int currencyAmount, string currencyType, string payChannel, string goodId, int status)
	{
		activity.Call("RechangeFinished", transactionId, currencyAmount, currencyType, payChannel, goodId, status);
	}

	public virtual void TrackAction(string action)
	{
		activity.Call("TrackAction", action);
	}

	public virtual void TrackFTEComplete()
	{
		activity.Call("TrackFTEComplete");
	}

	public virtual void TrackPurchaseForMAT()
	{
		activity.Call("TrackPurchaseForMAT");
	}

	public virtual void AdwordsTrackPurchase(string productId, string names, double cents)
	{
		activity.Call("AdwordsTrackPurchase", productId, names, cents);
	}

	public virtual void DoLinkOtherLevelsTrackingId(string pid)
	{
		activity.Call("DoLinkOtherLevelsTrackingId", pid);
	}

	public virtual void ChartboostShowInterstitial(string appKey)
	{
		activity.Call("ChartboostShowInterstitial", appKey);
	}

	public virtual void ShowTapJoyOffers()
	{
		activity.Call("ShowTapJoyOffers");
	}

	/// <summary>
	/// Hands the device the local notices to show while the game is away.
	/// </summary>
	public virtual void ActivatePushNotification(string notices)
	{
		activity.Call("ActivatePushNotification", notices);
	}

	public virtual void ClearLocalNotification()
	{
		activity.Call("ClearLocalNotification");
	}

	#endregion

	#region share

	/// <summary>
	/// Signs in to the device's share service; it answers through GameMain's shareLoginOk or
	/// shareLoginFailed.
	/// </summary>
	public virtual void ShareLogin()
	{
		activity.Call("ShareLogin");
	}

	/// <summary>
	/// Signs out of the share service; it answers through GameMain's shareLogoutOk.
	/// </summary>
	public virtual void ShareLogout()
	{
		activity.Call("ShareLogout");
	}

	/// <summary>
	/// Posts the text through the share service; it answers through GameMain's shareSendOk, or
	/// shareErrorDialog with the key of the error's text.
	/// </summary>
	public virtual void ShareSend(string text)
	{
		activity.Call("ShareSend", text);
	}

	/// <summary>
	/// Invites the player's friends of the share service with the text; it answers through
	/// GameMain's FBInviteSended.
	/// </summary>
	public virtual void ShareInvite(string text)
	{
		activity.Call("ShareInvite", text);
	}

	#endregion

	#region device

	/// <summary>
	/// The bytes of memory the game's objects use.
	/// </summary>
	public virtual long GetAppMemeory()
	{
		return Profiler.GetMonoUsedSize();
	}

	public virtual bool IsOtherMusicPlaying()
	{
		return activity.Call<bool>("IsOtherMusicPlaying");
	}

	public virtual void HideInputBox()
	{
		activity.Call("HideInputBox");
	}

	/// <summary>
	/// Keeps a downloaded file from being purged by the device.
	/// </summary>
	public virtual void PermanentCacheFiles(string path)
	{
		activity.Call("PermanentCacheFiles", path);
	}

	/// <summary>
	/// The rating alert; the player's choice comes back through GameMain.raterDialogReturn.
	/// </summary>
	public virtual void OpenRaterAlert(string subject, string content, string yesText, string noText, string laterText, string version, string url)
	{
		activity.Call("OpenRaterAlert", subject, content, yesText, noText, laterText, version, url);
	}

	/// <summary>
	/// Opens the game's page at the store, where it is rated.
	/// </summary>
	public virtual void RaterItunes(string url, int action, string version)
	{
		Application.OpenURL(url);
	}

	#endregion
}
