/*
 * Gates AdX tracking calls behind one shared instance: reportAppOpen and sendAdXEvent send only
 * when CompareToVersion allows it, which needs serverSwitch on, a non-Amazon store and a
 * non-editor build.
 */
using System;
using System.Security.Cryptography;
using UnityEngine;

public class ADXCaller
	
{
	/// <summary>
	/// Starts false, so nothing is reported until it is set true.
	/// </summary>
	public bool serverSwitch = false; 
	public string money = string.Empty;
	public string currency = string.Empty;	
	private ADXCaller ()
	{}
	private static ADXCaller instance  = new ADXCaller();
	public static ADXCaller getInstance(){
		return instance;	
	}
	
	//adx
	public void reportAppOpen(){
		bool needReport = CompareToVersion();
		if(needReport){
			string appid = "YOUR_ADX_APP_ID";
			AdXTracking.reportAppOpen("YOUR_ADX_KEY",appid);	
		}
	}
	
	public void sendAdXEvent (string eventname,string valuestr,string currency)
	{
		bool needReport = CompareToVersion();
		if(needReport){
			AdXTracking.SendAdXEvent ("YOUR_ADX_KEY", eventname, valuestr, currency);	
		}
	}
	
	
	
	private bool CompareToVersion(){
		bool needReport = true;
		// Only iPhone builds are version-checked; other platforms that pass this test report.
		if(serverSwitch && fortress.Data.GetPlatform() != fortress.Data.AppStore.Amazon && !Application.isEditor){
			if(Application.platform == RuntimePlatform.IPhonePlayer){
				fortress.Data.DeviceInfo d = fortress.Data.Instance ().getDeviceInfo ();
				if (string.IsNullOrEmpty (d.osVersion)) {
					needReport = false;	
				} else {
					int result = 5;
					// For example, "4.3" gives major version 4, which is below 5, so nothing is
					// reported.
					string[] split = d.osVersion.Split(new char[]{'.'});
					int osversion = int.Parse(split[0]);
					if(osversion<result){
						needReport = false;	
					}	
				}
			}
		}else{
			needReport = false;	
		}
		return needReport;
	}
}	
