/*
 * Keeps the general (knight) API but holds no data. The static entry points both go through
 * ServiceLocator.GetGeneral, so the restart hook clears the same object that instance() hands out.
 * Queries return zero, false or empty names, and okCallback arguments are never invoked. List
 * methods split in two: the march, idle, level and experience lists return null, while the ID,
 * general, unassigned and leader lists return new empty collections.
 */
using System;
using Boo.Lang;
using UnityEngine;

[System.Serializable]
public class General {
	public General() {
	}

	/// <summary>
	/// Clear is empty here, so a restart leaves the located instance unchanged.
	/// </summary>
	public static void RestartCallback() {
		ServiceLocator.GetGeneral().Clear();
	}

	public static General instance() {
		return ServiceLocator.GetGeneral();
	}

	public virtual void Clear() {
	}

	public virtual void init(HashObject sd) {
	}
	public virtual void ParseKnights(Knights knights) {
	}

	/// <summary>
	/// used to get the generel lists that can be marched
	/// </summary>
	public virtual UnityScript.Lang.Array getMarchAbleKinghtList(int selectedKinghtId) {
		// Returns null, not an empty array, so callers must check for null before iterating,
		// unlike with getGenerals.
		return null;
	}

	public virtual UnityScript.Lang.Array getIdleKinghtsList() {
		return null;
	}

	public virtual void setGeneralStatus(int cityId, int knightId, int status) {
	}

	public virtual int getGeneralStatus(int cityId, int knightId) {
		return 0;
	}

	public virtual void UnlockGeneral(int cityId, int knightId) {
	}

	public virtual UnityScript.Lang.Array GetMaxLevel(int itemId, int knightId, int maxLevel) {
		return null;
	}

	/// <summary>
	/// okCallback is never invoked, so code waiting on it to refresh does not continue. The same
	/// holds for assignJob, unassignKnight and UseUpgrade.
	/// </summary>
	public virtual void useExpBoost(int iid, int knightId, Boo.Lang.ICallable okCallback) {
	}

	public virtual void assignJob(int pos, int kid, Boo.Lang.ICallable okCallback) {
	}

	public virtual UnityScript.Lang.Array calcExpLvl(string kid) {
		return null;
	}

	public virtual void unassignKnight(int positionId, int iKnightId, Boo.Lang.ICallable okCallback) {
	}

	public virtual float combatBonus() {
		return 0f;
	}

	public virtual float politicsBonus() {
		return 0f;
	}

	public virtual float intelligenceBonus() {
		return 0f;
	}

	public virtual bool InsertFteKnight(HashObject knightObj) {
		return false;
	}

	public virtual bool HasFteKnight() {
		return false;
	}

	public virtual void RemoveFteKnight(HashObject knightObj) {
	}

	public virtual int[] GetGeneralIDs() {
		// Each call builds a new zero-length array, so callers may modify the result without
		// affecting later calls.
		return new int[0];
	}

	public virtual UnityScript.Lang.Array getGenerals() {
		return new UnityScript.Lang.Array();
	}

	public virtual UnityScript.Lang.Array getUnassignedGenerals() {
		return new UnityScript.Lang.Array();
	}

	/// <summary>
	/// get Generals in king/queen/lord
	/// </summary>
	/// <returns></returns>
	public virtual UnityScript.Lang.Array getLeaders() {
		return new UnityScript.Lang.Array();
	}


	public virtual int getLeadersalary(int generalId) {
		return 0;
	}

	public virtual long getLeadersalarySum(int cityId) {
		return 0L;
	}

	public virtual int getLeaderSalaryRate() {
		return 0;
	}

	public virtual int getPosition(string kid) {
		return 0;
	}

	public virtual string getKnightName(int id) {
		return string.Empty;
	}

	public virtual string getKnightName(int id, int cityId) {
		return string.Empty;
	}

	/// <summary>
	/// In a call with two int arguments, C# overload resolution picks the (star, level) overload,
	/// not this one. All three overloads return 0.
	/// </summary>
	public virtual int GetTacticalCapacity(int knightid, bool isPvP) {
		return 0;
	}

	public virtual int GetTacticalCapacity(int knightid) {
		return 0;
	}

	public virtual int GetTacticalCapacity(int star, int level) {
		return 0;
	}

	public virtual bool CanUpgrade(int knightId, int itemId) {
		return false;
	}

	public virtual void UseUpgrade(int iid, int knightId, Boo.Lang.ICallable okCallback) {
	}

	public virtual int UpgradableHero(int itemId) {
		return 0;
	}

	public virtual void NotifyLeadersChange() {
	}
}
