/*
 * Exposes the museum event and artifact API without storing anything. Because init and updateEvent
 * keep no state, getEventNum stays 0 and HasEvent stays false for every tower type. The list
 * properties and the sprite loader return null, and the callback-taking methods never call back.
 */
using System;
using Boo.Lang;
using UnityEngine;
using UnityScript.Lang;

[System.Serializable]
public class Museum {
	public Museum() {
	}

	public virtual void init(HashObject data) {
	}

	public virtual void UpdateEventNum(HashObject result) {
	}

	public virtual void checkForRoundTower() {
	}

	/// <summary>
	/// The new count is not kept, so a later getEventNum(towerType) still returns 0.
	/// </summary>
	public virtual void updateEvent(int towerType, int newEventNum) {
	}


	/// <summary>
	/// Null, not an empty array, so callers must null-check before iterating.
	/// </summary>
	public virtual UnityScript.Lang.Array getOrderedEvents {
		get { return null; }
	}

	public virtual UnityScript.Lang.Array getSeriesEvents {
		get { return null; }
	}

	public virtual bool HasEvent(int towerType) {
		return false;
	}

	public virtual string getNoEventDes {
		get { return string.Empty; }
	}

	/// <summary>
	/// Gets the event number.
	/// </summary>
	/// <param name='towerType'>
	/// Tower type.
	/// </param>
	public virtual int getEventNum(int towerType) {
		return 0;
	}

	public virtual bool isItemExist(int itemId) {
		return false;
	}

	public virtual void OnClaimEventOk(int eventId, HashObject result) {
	}

	/// <summary>
	/// The callback is never invoked, so any flow waiting for the event list does not continue.
	/// </summary>
	public virtual void GetEvents(int towerType, ICallable callback) {
	}

	public virtual void GetArtifactCategory(int towerType, ICallable callback) {
	}

	public virtual void RefreshAllArtifactRequirePieces() {
	}

	/// <summary>
	/// This function is not recommend to use.
	/// </summary>
	public virtual string loadArtifactTexture(int category) {
		return string.Empty;
	}

	public virtual SELSARENSprite loadArtifactSprite(int category) {
		return null;
	}
}
