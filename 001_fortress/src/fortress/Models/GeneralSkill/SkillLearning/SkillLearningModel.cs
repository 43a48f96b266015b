/*
 * Serves as the base for a skill-learning model component: it keeps one event per kind of
 * successful result plus one for failed initialization, lets views subscribe or unsubscribe
 * through the Register methods, and leaves every request and data getter abstract. A subclass runs
 * a request, and when the answer arrives it calls the matching protected On method, which invokes
 * every handler subscribed at that moment.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace fortress.Models.GeneralSkill.SkillLearning
{
	public abstract class SkillLearningModel : MonoBehaviour, ISkillLearningModel
	{
		/// <summary>
		/// Set true by the base Initialize; an override that does not call base.Initialize leaves
		/// it false.
		/// </summary>
		protected bool initialized { get; set; }

		/// <summary>
		/// Each event field starts as an empty delegate, so the On methods can invoke it with no
		/// subscribers, and removing every handler still leaves that empty delegate behind instead
		/// of null.
		/// </summary>
		Action onInitOK=delegate {};

		Action onInitFailed=delegate {};

		Action onCheckForgetSkillOK=delegate {};

		Action onForgetSkillOK=delegate {};

		Action onLearnSkillOK=delegate {};

		Action onConfirmEnrollSkillOK=delegate {};

		Action onCancelEnrollOK=delegate {};

		Action<int, int> onUpgradeOK=delegate {};

		Action onBuyItemOK=delegate {};

		public virtual void Initialize()
		{
			initialized=true;
		}

		/// <summary>
		/// Adds the handler when register is true and removes it otherwise; the same handler added
		/// twice runs twice per event, and removing one never added changes nothing. The other
		/// Register methods follow the same pattern.
		/// </summary>
		public void RegisterOnInitFailed(Action act, bool register)
		{
			if (register)
				onInitFailed+=act;
			else
				onInitFailed-=act;
		}

		public void RegisterOnInitOK(Action act, bool register)
		{
			if (register)
				onInitOK+=act;
			else
				onInitOK-=act;
		}

		public void RegisterCheckForgetOK(Action act, bool register)
		{
			if (register)
				onCheckForgetSkillOK+=act;
			else
				onCheckForgetSkillOK-=act;
		}

		public void RegisterForgetOK(Action act, bool register)
		{
			if (register)
				onForgetSkillOK+=act;
			else
				onForgetSkillOK-=act;
		}

		public void RegisterLearnSkillOK(Action act, bool register)
		{
			if (register)
				onLearnSkillOK+=act;
			else
				onLearnSkillOK-=act;
		}

		/// <summary>
		/// Handlers receive the skill ID and level that the subclass passes to OnUpgradeOK.
		/// </summary>
		public void RegisterUpgradeSkillOK(Action<int, int> act, bool register)
		{
			if (register)
				onUpgradeOK+=act;
			else
				onUpgradeOK-=act;
		}

		public void RegisterConfirmEnrollSkillOK(Action act, bool register)
		{
			if (register)
				onConfirmEnrollSkillOK+=act;
			else
				onConfirmEnrollSkillOK-=act;
		}

		public void RegisterCancelEnrollSkillOK(Action act, bool register)
		{
			if (register)
				onCancelEnrollOK+=act;
			else
				onCancelEnrollOK-=act;
		}

		public void RegisterBuyItemOK(Action act, bool register)
		{
			if (register)
				onBuyItemOK+=act;
			else
				onBuyItemOK-=act;
		}

		// The requests and the model's data: the game's model (SkillLearningMdelGame) asks the
		// server (knightSkill.php) and keeps the answers.

		public abstract void InitWithData(int curKnightID);

		public abstract void RequestGeneralSkill();

		public abstract void RequestCheckForgetSkill(Constant.GeneralSkillState skillID, int skillLv);

		public abstract void RequestForgetSkill(int generalID, int slotID);

		public abstract void RequestLearnSkill(int generalID, int slotID, Constant.GeneralSkillState skillID, int skillLV, Constant.LearnFlag type);

		public abstract void RequesrConfirmEnrollSkill();

		public abstract void RequesrCancelEnrollSkill();

		public abstract void ReqLearnSkillByBook(int generalID, int slotID, Constant.GeneralSkillState skillID, int skillLV, int bookID);

		public abstract void ReqUpgradeSkill(int generalID, int slotID, int itemID, int itemCost);

		public abstract int GetCurKnightID();

		public abstract IList<GeneralSkillInfo> GetGeneralList();

		public abstract IList<ForgetReturnItem> GetForgetReturnList();

		public abstract LearnChance GetEnrollChance();

		public abstract EnrollSkill GetEnrollSkill();

		public abstract HashObject BuildAcdemyInfo();

		public abstract void BuyItem(int itemID, int cost, int buyNum, int viewId);

		public abstract IList<ItemInfo> GetBookList();

		public abstract int GetItemNum(int itemID);

		public abstract IList<ItemInfo> GetUpgradeScroll();

		public abstract void PushInGameHelp();

		public abstract int GetSlotUnlockLv(int slotID);

		public abstract int GetItemCost(int itemID);

		/// <summary>
		/// Called by subclasses when a result arrives; handlers run synchronously on the caller's
		/// thread, in subscription order.
		/// </summary>
		protected void OnInitOK()
		{
			onInitOK.Invoke();
		}

		protected void OnInitFailed()
		{
			onInitFailed.Invoke();
		}

		protected void OnCheckForgetSkillOK()
		{
			onCheckForgetSkillOK.Invoke();
		}

		protected void OnForgetSkillOK()
		{
			onForgetSkillOK.Invoke();
		}

		protected void OnLearnSkillOK()
		{
			onLearnSkillOK.Invoke();
		}

		protected void OnConfirmEnrollSkillOK()
		{
			onConfirmEnrollSkillOK.Invoke();
		}

		protected void OnCancelEnrollOK()
		{
			onCancelEnrollOK.Invoke();
		}

		protected void OnUpgradeOK(int skillID, int skillLv)
		{
			onUpgradeOK.Invoke(skillID, skillLv);
		}

		protected void OnBuyItemOK()
		{
			onBuyItemOK.Invoke();
		}
	}
}
