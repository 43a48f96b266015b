/*
 * Reports every gear feature as closed and locked. Each query returns false whatever settings
 * arrive, and the init and settings methods store nothing. So calling UpdateFromSettingSeed or
 * InitGearData first does not change any later answer. The Check methods never invoke the
 * callbacks they are given.
 */
using UnityEngine;

[System.Serializable]
public class GearSysController {
	public GearSysController() {
	}

	public virtual void InitGearData() {
	}

	public virtual bool IsInControling {
		get { return false; }
	}

	// if the general is exist, the user can click to show the general menu
	public virtual bool IsShowGeneralMenuIcon {
		get { return false; }
		// The assigned value is discarded, so the getter still returns false after any set.
		set { }
	}

	public virtual void InitShowFTEIcon() {

	}

	public virtual void UpdateFromSettingSeed(HashObject setting) {
	}

	public virtual bool IsOpenGearSys() { //player can get gear sys
		return false;
	}

	public virtual bool IsOpenReport() {
		return false;
	}

	public virtual bool IsCanArmOperate() { //player can mount , swallow, strengthen
		return false;
	}

	public virtual bool IsOpenMount() {
		return false;
	}

	public virtual bool IsOpenSwallow() {
		return false;
	}

	public virtual bool IsOpenStrengthen() {
		return false;
	}

	public virtual bool IsOpenSaveWhenClose() {
		return false;
	}

	public virtual bool IsGearSysUnlocked() {
		return false;
	}

	public virtual bool IsMountUnlocked() {
		return false;
	}

	public virtual bool IsSwallowUnlocked() {
		return false;
	}

	public virtual bool IsStrengthenUnlocked() {
		return false;
	}

	/// <summary>
	/// Neither yesFunc nor noFunc is invoked. A caller that continues its flow only inside these
	/// callbacks stops here and gets just the false return, and the same holds for each Check
	/// method below.
	/// </summary>
	public virtual bool CheckIsGearSysUnlocked(Boo.Lang.ICallable yesFunc, Boo.Lang.ICallable noFunc) {
		return false;
	}

	public virtual bool CheckIsMountUnlocked(Boo.Lang.ICallable yesFunc, Boo.Lang.ICallable noFunc) {
			return false;
	}

	public virtual bool CheckIsSwallowUnlocked(Boo.Lang.ICallable yesFunc, Boo.Lang.ICallable noFunc) {
		return false;
	}

	public virtual bool CheckIsStrengthenUnlocked(Boo.Lang.ICallable yesFunc, Boo.Lang.ICallable noFunc) {
		return false;
	}

	public virtual bool CheckIsJewelUnlocked(Boo.Lang.ICallable yesFunc, Boo.Lang.ICallable noFunc) {
		return false;
	}

	/// <summary>
	/// Embedding is reported closed like the other gear features.
	/// </summary>
	public virtual bool IsOpenEmbed() {
		return false;
	}
}
