/*
 * Holds the on/off switches for the gear screens and answers whether each feature is open or
 * unlocked. UpdateFromSettingSeed fills the switches from a settings hash, and the IsOpen getters
 * return them. The unlock checks read a condition hash from GearSysUnlockGDS by key, parse each
 * value into a SystemCfgCondition and require every one to be reached. The Check variants report
 * the same outcome through yes/no callbacks. Whenever IsInControling is false, every check returns
 * true and the Check variants call yesFunc.
 */
using System;
using Boo.Lang;

// 模板GDS内容格式
// {"gearMainControl":
//	{"dressRequire":[[2,6,15]],"mountRequire":null,"jewelEmbedControl":null,
//			"enhanceRequire":null,"upgradeRequire":null,"embedRequire":null},
//			"gearReportControl":1,"gearMountControl":0,"gearEnhanceControl":0,"gearUpgradeControl":0,"gearSaveWhenClose":0,
//	"jewelEmbedControl":1}

[System.Serializable]
public class GearSysControllerImpl : GearSysController
{
	/// <summary>
	/// Starts true; while it is false, every IsOpen, Is...Unlocked and Check method answers true.
	/// </summary>
	private bool isInControling = true;
	// 设置界面中是否显示装备界面按钮(为了界面美观)
	private bool isShowGeneralMenuIcon;
	
	// 是否打开装备界面
	private bool openGearSys	= true;
	// 是否打开装备汇总
	private bool openReport 	= true;
	// 是否可以操作武装(穿脱)
	private bool canArmOperate  = true;
	// 是否打开充能
	private bool openMount 		= true;
	// 是否打开吞噬
	private bool openSwallow 	= true;
	// 是否打开强化
	private bool openStrengthen = true;
	// 是否允许退出装备界面时候保存并强化
	private bool openSaveWhenClose = true;
	// 是否打开镶嵌
	private bool openEmbed = true;
	
	public override bool IsInControling {
		get{ return this.isInControling; }
	}

	public override bool IsShowGeneralMenuIcon {
		set{ isShowGeneralMenuIcon = value; }
		get{ return isShowGeneralMenuIcon; }
	}
	
	public override void InitGearData ()
	{
		GearData.Instance ().Init ();
	}
	
	/// <summary>
	/// Every switch is cleared first, with report forced on, so a key missing from the hash leaves
	/// its feature closed. gearEnhanceControl feeds openSwallow and gearUpgradeControl feeds
	/// openStrengthen. Each present value goes through INT32 and then GetBoolean.
	/// </summary>
	public override void  UpdateFromSettingSeed (HashObject setting)
	{
		openGearSys = false;
		canArmOperate = false;
		openMount = openSwallow = openStrengthen = false;
		openEmbed = false;
		openReport = true;
		
		InitShowFTEIcon();
		
		if( null != setting ["gearMainControl"] ){
			openGearSys = _Global.GetBoolean( fortress.Global.INT32( setting ["gearMainControl"] ) );
		}
		
		if( null != setting ["gearReportControl"] ){
			openReport = _Global.GetBoolean( fortress.Global.INT32( setting ["gearReportControl"] ) );
		}
		
		if( null != setting ["gearMountControl"] ){
			openMount = _Global.GetBoolean( fortress.Global.INT32( setting ["gearMountControl"] ) );
		}
		
		if( null != setting ["gearEnhanceControl"] ){
			openSwallow = _Global.GetBoolean( fortress.Global.INT32( setting ["gearEnhanceControl"] ) );
		}
		
		if( null != setting ["gearUpgradeControl"] ){
			openStrengthen = _Global.GetBoolean( fortress.Global.INT32( setting ["gearUpgradeControl"] ) );
		}
		
		if ( null != setting ["gearSaveWhenClose"] ) {
			openSaveWhenClose = _Global.GetBoolean( fortress.Global.INT32( setting ["gearSaveWhenClose"] ) );
		} else {
			// Save-when-close is the one switch that defaults to open when its key is absent.
			openSaveWhenClose = true;
		}
		
		if ( null != setting ["jewelEmbedControl"] ){
			openEmbed = _Global.GetBoolean( fortress.Global.INT32( setting ["jewelEmbedControl"] ) );
		}

		canArmOperate = openMount || openSwallow || openStrengthen;
		
		canArmOperate = true;
	}
	
	public override void InitShowFTEIcon()
	{
	}
	
	/// <summary>
	/// Each getter below follows the same rule: bypass to true when not in control, otherwise
	/// return the stored switch.
	/// </summary>
	public override bool IsOpenGearSys ()
	{
		if (!IsInControling) {
			return true;
		}
		
		return openGearSys;
	}
	
	public override bool IsOpenReport(){
		if (!IsInControling) {
			return true;
		}
		
		return openReport;
	}
	
	public override bool IsCanArmOperate ()
	{
		if (!IsInControling) {
			return true;
		}
		
		return canArmOperate;
	}
	
	public override bool IsOpenMount ()
	{
		if (!IsInControling) {
			return true;
		}
		
		return openMount;
	}
	
	public override bool IsOpenSwallow ()
	{
		if (!IsInControling) {
			return true;
		}
		
		return openSwallow;
	}
	
	public override bool IsOpenEmbed ()
	{
		if (!IsInControling) {
			return true;
		}
		
		return openEmbed;
	}
	
	public override bool IsOpenStrengthen ()
	{
		if (!IsInControling) {
			return true;
		}
		
		return openStrengthen;
	}
	
	public override bool IsOpenSaveWhenClose ()
	{
		if (!IsInControling) {
			return true;
		}
		
		return openSaveWhenClose;
	}
	
	public override bool IsGearSysUnlocked()
	{
		if (!IsInControling) {
			return true;
		}
		
		// A null hash means no requirement, so the feature counts as unlocked. An empty but
		// non-null hash reaches IsConditionsReached, which answers false.
		HashObject conditionHash = GearSysUnlockGDS.instance().GetConditions("dressRequire");
		
		if (null == conditionHash ) 
		{
			return true;
		}
		else 
		{
			UnityScript.Lang.Array conditions = new UnityScript.Lang.Array ();
			foreach (object hash in fortress.Global.GetObjectValues (conditionHash)) {
				conditions.Push (SystemCfgCondition.Parse ((HashObject)hash));
			}
			
			return IsConditionsReached (conditions);
		}
	}

	public override bool IsMountUnlocked()
	{				
		if (!IsInControling) {
			return true;
		}
		
		HashObject conditionHash = GearSysUnlockGDS.instance().GetConditions("mountRequire");
		if (null == conditionHash ) 
		{
			return true;
		}
		else 
		{
			UnityScript.Lang.Array conditions = new UnityScript.Lang.Array ();
			foreach (object hash in fortress.Global.GetObjectValues (conditionHash)) {
				conditions.Push (SystemCfgCondition.Parse ((HashObject)hash));
			}
			
			return IsConditionsReached (conditions);
		}
	}
	
	public override bool IsSwallowUnlocked()
	{	
		if (!IsInControling) {
			return true;
		}
		
		HashObject conditionHash = GearSysUnlockGDS.instance().GetConditions("enhanceRequire");
		if (null == conditionHash ) 
		{
			return true;
		}
		else 
		{
			UnityScript.Lang.Array conditions = new UnityScript.Lang.Array ();
			foreach (object hash in fortress.Global.GetObjectValues (conditionHash)) {
				conditions.Push (SystemCfgCondition.Parse ((HashObject)hash));
			}
			
			return IsConditionsReached (conditions);
		}
	}
	
	public override bool IsStrengthenUnlocked()
	{			
		if (!IsInControling) {
			return true;
		}
		
		// Uses the key "upgradeRequire", the same key as CheckIsStrengthenUnlocked.
		HashObject conditionHash = GearSysUnlockGDS.instance().GetConditions("upgradeRequire");
		if (null == conditionHash ) 
		{
			return true;
		}
		else 
		{
			UnityScript.Lang.Array conditions = new UnityScript.Lang.Array ();
			foreach (object hash in fortress.Global.GetObjectValues (conditionHash)) {
				conditions.Push (SystemCfgCondition.Parse ((HashObject)hash));
			}
			
			return IsConditionsReached (conditions);
		}
	}
	
	/// <summary>
	/// Stops at the first unmet condition. An empty list is treated as locked here, unlike
	/// CheckIsConditionsReached, which treats it as unlocked.
	/// </summary>
	private Boolean IsConditionsReached (UnityScript.Lang.Array conditionArray)
	{
		if( conditionArray.Count == 0 ) return false;
		
		foreach (SystemCfgCondition condition in conditionArray) {
			if (!condition.IsReached ()) {
				return false;
			}
		}
		
		return true;
	}
			
	/// <summary>
	/// Each Check wrapper differs only in its key; embedRequire, used by the jewel check, has no
	/// matching Is...Unlocked method.
	/// </summary>
	public override bool CheckIsGearSysUnlocked(ICallable yesFunc, ICallable noFunc)
	{
		return this.CheckUnlocked("dressRequire", yesFunc, noFunc);
	}

	public override bool CheckIsMountUnlocked(ICallable yesFunc, ICallable noFunc)
	{
		return this.CheckUnlocked("mountRequire", yesFunc, noFunc);
	}
	
	public override bool CheckIsSwallowUnlocked(ICallable yesFunc, ICallable noFunc)
	{
		return this.CheckUnlocked("enhanceRequire", yesFunc, noFunc);
	}
	
	public override bool CheckIsStrengthenUnlocked(ICallable yesFunc, ICallable noFunc)
	{
		return this.CheckUnlocked("upgradeRequire", yesFunc, noFunc);
	}
	
	public override bool CheckIsJewelUnlocked(ICallable yesFunc, ICallable noFunc)
	{
		return this.CheckUnlocked("embedRequire", yesFunc, noFunc);
	}
	
	/// <summary>
	/// Uses the same lookup as the Is...Unlocked methods, but reports the result through callbacks:
	/// yesFunc is called with no arguments whenever the result is true.
	/// </summary>
	private bool CheckUnlocked(string conditionKey, ICallable yesFunc, ICallable noFunc)
	{
		if (!IsInControling) {
			if (null != yesFunc) {
				yesFunc.Call (new object[0]);
			}
			
			return true;
		}
		
		HashObject conditionHash = GearSysUnlockGDS.instance().GetConditions(conditionKey);
		if (null == conditionHash ) 
		{
			if (null != yesFunc) {
				yesFunc.Call (new object[0]);
			}
			
			return true;
		}
		else 
		{
			UnityScript.Lang.Array conditions = new UnityScript.Lang.Array ();
			foreach (object hash in fortress.Global.GetObjectValues (conditionHash)) {
				conditions.Push (SystemCfgCondition.Parse ((HashObject)hash));
			}
			
			return CheckIsConditionsReached (conditions, yesFunc, noFunc);
		}
	}
	
	/// <summary>
	/// Unlike IsConditionsReached, this evaluates every condition without stopping early, and on
	/// failure passes the collected array to noFunc as its single argument.
	/// </summary>
	private bool CheckIsConditionsReached (UnityScript.Lang.Array conditionArray, ICallable yesFunc, ICallable noFunc)
	{
		if( conditionArray.Count == 0 ) {
			if (null != yesFunc) {
				yesFunc.Call (new object[0]);
			}
			
			return true;
		}
		
		bool succeed = true;
		UnityScript.Lang.Array notReachedArray = new UnityScript.Lang.Array ();
		foreach (SystemCfgCondition condition in conditionArray) {
			var ret = condition.IsReached ();
			
			succeed = succeed && ret;
		    notReachedArray.Push( condition );
		}
		
		if (succeed) {
			if (null != yesFunc) {
				yesFunc.Call (new object[0]);
			}
		} else if (null != noFunc) {
			noFunc.Call (new object[] { notReachedArray });
		}
		
		return succeed;
	}
}
