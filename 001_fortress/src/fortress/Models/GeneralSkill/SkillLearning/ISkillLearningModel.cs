/*
 * Drives general skill learning for the knight id passed to InitWithData, which GetCurKnightID
 * returns. Request methods send learn, forget, enroll, book and upgrade actions addressed by
 * general and slot. Results reach handlers added or removed through a bool register flag. Getters
 * expose the general list, forget refunds, enroll chance and skill, books, upgrade scrolls, item
 * counts and costs, and slot unlock levels.
 */
using System;
using System.Collections.Generic;

namespace fortress.Models.GeneralSkill.SkillLearning
{
    public interface ISkillLearningModel
    {
        void Initialize();

        void InitWithData(int curKnightID);

        void RequestGeneralSkill();

        /// <summary>
        /// Checks forgetting by skill state and level, while RequestForgetSkill addresses a general
        /// and slot.
        /// </summary>
        void RequestCheckForgetSkill(Constant.GeneralSkillState skillID, int skillLv);

        void RequestForgetSkill(int generalID, int slotID);

        /// <summary>
        /// type is a Constant.LearnFlag; learning from a book goes through ReqLearnSkillByBook with
        /// a book id.
        /// </summary>
        void RequestLearnSkill(int generalID, int slotID, Constant.GeneralSkillState skillID, int skillLV, Constant.LearnFlag type);

        void RequesrConfirmEnrollSkill();

        void RequesrCancelEnrollSkill();

        void ReqLearnSkillByBook(int generalID, int slotID, Constant.GeneralSkillState skillID, int skillLV, int bookID);

        void ReqUpgradeSkill(int generalID, int slotID, int itemID, int itemCost);

        void RegisterOnInitOK(Action act, bool register);

        void RegisterCheckForgetOK(Action act, bool register);

        void RegisterForgetOK(Action act, bool register);

        void RegisterLearnSkillOK(Action act, bool register);

        void RegisterConfirmEnrollSkillOK(Action act, bool register);

        void RegisterCancelEnrollSkillOK(Action act, bool register);

        /// <summary>
        /// Upgrade success handlers receive two ints, unlike the other handlers, which take none.
        /// </summary>
        void RegisterUpgradeSkillOK(Action<int, int> act, bool register);

        void RegisterBuyItemOK(Action act, bool register);

        int GetCurKnightID();

        IList<GeneralSkillInfo> GetGeneralList();

        IList<ForgetReturnItem> GetForgetReturnList();

        LearnChance GetEnrollChance();

        EnrollSkill GetEnrollSkill();

        HashObject BuildAcdemyInfo();

        /// <summary>
        /// Buying takes the item id, unit cost, quantity and a view id.
        /// </summary>
        void BuyItem(int itemID, int cost, int buyNum, int viewId);

        IList<ItemInfo> GetBookList();

        int GetItemNum(int itemID);

        IList<ItemInfo> GetUpgradeScroll();

        void PushInGameHelp();

        int GetSlotUnlockLv(int slotID);

        int GetItemCost(int itemID);
    }
}
