/*
 * Keeps the knight skill library for one player: the skill point total, each skill keyed by its
 * skill type, and skill types grouped by rarity. InitLibData must run first: it rebuilds both maps
 * from KnightSkillGDS, marks the skills the server reports as unlocked, then fills each skill's
 * unlock conditions through GetUnlockInfo. GetUnlockInfo checks point cost, prerequisite skills
 * and prerequisite technologies, the last taken from the controller. After a skill is unlocked
 * every skill is re-evaluated; after a point change, RefreshUnlockInfo(skillPoint) re-checks only
 * the stored point conditions.
 */
using System;
using System.Collections.Generic;
using fortress.Controllers.KnightSkillLib;
using fortress.DataClasses.KnightSkillLib;
using fortress.Models.KnightSkillLib;

namespace fortress.Models.KnightSkillLib
{
    public class KnightSkillLibModel
    {
        /// <summary>
        /// Rarity to skill types; the types are keys into mKnightSkills, which GetSkillsByRare uses
        /// to turn them into skill objects.
        /// </summary>
        Dictionary<Constant.RareLevel, List<int>> mRareLv2Skill = new Dictionary<Constant.RareLevel, List<int>>();
        Dictionary<int, KnightSkillData> mKnightSkills = new Dictionary<int, KnightSkillData>();

        KnightSkillLibController mController;

        public long totalPoint;

        public KNSkillFteItem fteSkillItem;
        public KnightSkillLibModel(KnightSkillLibController controller)
        {
            mController = controller;
        }

        /// <summary>
        /// Appends to the list stored for this rarity, or adds a one-item list the first time the
        /// rarity is seen.
        /// </summary>
        void AddToRareLv2Skill(Constant.RareLevel rareLv, int skillType)
        {
            List<int> tempSkillTypeList;
            if (mRareLv2Skill.TryGetValue(rareLv, out tempSkillTypeList))
            {
                if (null == tempSkillTypeList)
                    tempSkillTypeList = new List<int>();
                tempSkillTypeList.Add(skillType);
            }
            else
            {
                mRareLv2Skill.Add(rareLv, new List<int>() { skillType });
            }
        }

        /// <summary>
        /// Keyed by gdsData.skillType, so a later skill with the same type replaces the earlier
        /// one.
        /// </summary>
        void AddToKnightSkills(KnightSkillData skill)
        {
            if (mKnightSkills.ContainsKey(skill.gdsData.skillType))
            {
                mKnightSkills[skill.gdsData.skillType] = skill;
            }
            else
            {
                mKnightSkills.Add(skill.gdsData.skillType, skill);
            }
        }


        #region init data

        public void InitLibData(KNSkillLibNetReqData data)
        {
            totalPoint = data.totalPoint;

            // Both maps are cleared first, so calling InitLibData again leaves nothing from an
            // earlier load.
            mKnightSkills.Clear();
            mRareLv2Skill.Clear();
            var skillGDSEnum = KnightSkillGDS.Instance.GetDataEnumerator();
            while (skillGDSEnum.MoveNext())
            {
                var skillGDS = skillGDSEnum.Current;
                Constant.RareLevel rareLv = (Constant.RareLevel)skillGDS.Value.rare;
                
                KnightSkillData kSkillItem= new KnightSkillData();

                // A skill counts as unlocked when its GDS key appears in data.unlockSkills;
                // Array.Exists throws if that array is null.
                kSkillItem.isUnlocked = System.Array.Exists(data.unlockSkills, element => element == skillGDS.Key);
                kSkillItem.gdsData = skillGDS.Value;

                AddToRareLv2Skill(rareLv, kSkillItem.gdsData.skillType);
                AddToKnightSkills(kSkillItem); 
            }

            // Conditions come in a second pass because prerequisite lookups go through
            // mKnightSkills, which must already hold every skill; done in the first loop, a
            // prerequisite loaded later would be missed.
            foreach (var sKillItem in mKnightSkills)
            {
                List<KNSkillUnlockCondition> conditions;
                KnightSkillData tempSkill = sKillItem.Value;

                // Always finds the skill, since it looks up the same skill type the map is keyed
                // by; isCanUnlock and cantUnlockMainReason are written straight into the skill.
                if (GetUnlockInfo(tempSkill.gdsData.skillType, out conditions, out tempSkill.isCanUnlock, out tempSkill.cantUnlockMainReason))
                {
                    tempSkill.conditions = conditions.ToArray();
                }
            }
        }

        /// <summary>
        /// skills is never null: it is empty with false for an unknown rarity, and true with the
        /// skills found otherwise, which can still be empty.
        /// </summary>
        public bool GetSkillsByRare(Constant.RareLevel rareLv, out List<KnightSkillData> skills)
        {
            skills = new List<KnightSkillData>();

            List<int> skillTypeList;

            if (mRareLv2Skill.TryGetValue(rareLv, out skillTypeList) && null != skillTypeList)
            {
                foreach(int i in skillTypeList)
                {
                    KnightSkillData temp;
                    if(GetKnightSkillData(i, out temp))
                    {
                        skills.Add(temp);
                    }
                }
                return true;
            }
            return false;
        }
        #endregion

        #region Updata Data
    
        public bool GetKnightSkillData(int skillType, out KnightSkillData skill)
        {
            return mKnightSkills.TryGetValue(skillType, out skill);
        }

        /// <summary>
        /// An unknown skill type is ignored. All skills are re-evaluated, not just this one,
        /// because others may list it as a prerequisite.
        /// </summary>
        public void OnUnlocknightKSkill(KNSkillUnlockNetReqData unlockData)
        {
            KnightSkillData tempSkill;
            if(GetKnightSkillData(unlockData.skillType, out tempSkill))
            {
                tempSkill.isUnlocked = true;

                RefreshUnlockInfo();
            }
        }

        public void RefreshUnlockInfo()
        {
            foreach (var sKillItem in mKnightSkills)
            {
                List<KNSkillUnlockCondition> conditions;
                KnightSkillData tempSkill = sKillItem.Value;

                if (GetUnlockInfo(tempSkill.gdsData.skillType, out conditions, out tempSkill.isCanUnlock, out tempSkill.cantUnlockMainReason))
                {
                    tempSkill.conditions = conditions.ToArray();
                }
            }
        }

        /// <summary>
        /// Only skillPoint is handled; any other type does nothing. Unlocked skills are skipped,
        /// and the remaining ones must already have a conditions array from InitLibData, since the
        /// inner loop reads it.
        /// </summary>
        public void RefreshUnlockInfo(UnlockConditionType type)
        {
            switch(type)
            {
                case UnlockConditionType.skillPoint:
                    foreach (var sKillItem in mKnightSkills)
                    {
                        if (sKillItem.Value.isUnlocked)
                            continue;

                        bool isConditionSatisfy = true;
                        foreach (KNSkillUnlockCondition condition in sKillItem.Value.conditions)
                        {
                            if (condition.type == UnlockConditionType.skillPoint)
                            { 
                                // reqValue[0] is the point cost stored by GetUnlockInfo; skill and
                                // technology conditions keep their earlier isSatisfy.
                                condition.isSatisfy = totalPoint >= condition.reqValue[0] ? true : false;
                            }
                            // The combined result updates isCanUnlock and the main reason below.
                            isConditionSatisfy = isConditionSatisfy && condition.isSatisfy;
                        }
                        sKillItem.Value.isCanUnlock = isConditionSatisfy;
                        // A satisfied skill's reason becomes total; a failing one switches to
                        // skillPoint only if it was total, so a prerequisite reason already set is
                        // kept. With cost 50 and points falling from 60 to 40, total becomes
                        // skillPoint.
                        if (isConditionSatisfy)
                            sKillItem.Value.cantUnlockMainReason = UnlockConditionType.total;
                        else if (sKillItem.Value.cantUnlockMainReason == UnlockConditionType.total)
                            sKillItem.Value.cantUnlockMainReason = UnlockConditionType.skillPoint;
                    }
                    break;
            }
        }

        #endregion
	
        #region unlocking condition conclusion

        /// <summary>
        /// Returns false only for an unknown skill type, leaving empty conditions, canUnlock false
        /// and mainReason total.
        /// </summary>
        public bool GetUnlockInfo(int skillType, out List<KNSkillUnlockCondition> conditions, out bool canUnlock, out UnlockConditionType mainReason)
        {
            conditions = new List<KNSkillUnlockCondition>();

            canUnlock = false;

            // Stays total only while every check passes. Checks run points, then skills, then
            // technologies, and each failure overwrites it, so the last failing kind wins: short
            // on points and missing a tech gives Technology.
            mainReason = UnlockConditionType.total;

            KnightSkillData skillData;
            if (GetKnightSkillData(skillType, out skillData))
            {
                // An already unlocked skill reports canUnlock true, yet its conditions are still
                // built below.
                if (skillData.isUnlocked)
                {
                    canUnlock = true;
                }

                KNSkillUnlockCondition enoughPoint = new KNSkillUnlockCondition();

                enoughPoint.type = UnlockConditionType.skillPoint;
                enoughPoint.reqValue = new int[] { skillData.gdsData.costSkillPoint };
                enoughPoint.isSatisfy = skillData.gdsData.costSkillPoint <= totalPoint;

                conditions.Add(enoughPoint);

                if (!enoughPoint.isSatisfy)
                {
                    mainReason = UnlockConditionType.skillPoint;
                }

                if (null != skillData.gdsData.preSkill)
                {
                    // Sorts the GDS prerequisite list itself by ascending id, so the stored list
                    // stays sorted afterwards. An id with no loaded skill adds no condition.
                    skillData.gdsData.preSkill.Sort((id1, id2) => { return id1 < id2 ? -1 : 1; });
                    //need a skill to learn            
                    foreach (int skillId in skillData.gdsData.preSkill)
                    {
                        KnightSkillData temp;
                        if (GetKnightSkillData(skillId, out temp))
                        {
                            KNSkillUnlockCondition needSkill = new KNSkillUnlockCondition();
                            needSkill.type = UnlockConditionType.KNSkill;
                            needSkill.reqValue = new int[] { temp.gdsData.skillType };
                            needSkill.isSatisfy = temp.isUnlocked;

                            conditions.Add(needSkill);

                            if (!needSkill.isSatisfy)
                            {
                                mainReason = UnlockConditionType.KNSkill;
                            }
                        }
                    }
                }
                if (null != skillData.gdsData.preTech)
                {
                    // The list is flat pairs of type then level: [3, 2, 7, 5] means tech 3 at
                    // level 2 and tech 7 at level 5.
                    List<int> allKnightTechs = mController.GetPlayerTechInfo();
                    // Sorts the stored list in place by required level, highest first, which sets
                    // the order of the technology conditions.
                    skillData.gdsData.preTech.Sort((tech1, tech2) => { return tech1.techLevel > tech2.techLevel ? -1 : 1; });
                    foreach (var tech in skillData.gdsData.preTech)
                    {
                        KNSkillUnlockCondition needTech = new KNSkillUnlockCondition();
                        needTech.type = UnlockConditionType.Technology;
                        needTech.reqValue = new int[] { tech.techType, tech.techLevel };
                        needTech.isSatisfy = false;

                        // Steps two entries at a time and stops at the first entry of the wanted
                        // type. Requiring tech 7 at level 4 against [3, 2, 7, 5] matches at index
                        // 2, and 5 >= 4 satisfies it; level 6 would not.
                        for (int i = 0, j = allKnightTechs.Count; i < j; i += 2)
                        {
                            if (allKnightTechs[i] == tech.techType)
                            {
                                if (allKnightTechs[i + 1] >= tech.techLevel)
                                {
                                    needTech.isSatisfy = true;
                                }
                                break;
                            }
                        }
                        // A tech held below its level, or not held at all, is the main reason.
                        if (!needTech.isSatisfy)
                        {
                            mainReason = UnlockConditionType.Technology;
                        }
                        conditions.Add(needTech);
                    }
                }

                // canUnlock becomes true here exactly when no check failed.
                if (mainReason == UnlockConditionType.total)
                {
                    canUnlock = true;
                }
                return true;
            }
            return false;
        }
        #endregion
    }
}
