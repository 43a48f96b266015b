/*
 * Holds the knight skill table in memory. ParseGDSData deserializes a PB_GDS_KnightSkills blob and
 * fills two lookups: mData maps each skillType to its record, and mRare2SkillTypes maps each
 * rarity to an ascending list of skill types. The base class decides where the blob comes from and
 * calls ParseGDSData, so each load rebuilds both lookups from scratch. The getters only read these
 * lookups, and GetSkillsByRare joins them by resolving each listed skillType back to its record.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using fortress;
using GDS_KnightSkill_Protocol;

namespace fortress
{
    public class KnightSkillGDSProtoBuf : GDS_Protobuf
    {
        protected static KnightSkillGDSProtoBuf _sInstance = null;
        /// <summary>
        /// Created and initialised on first access, with no locking around the check.
        /// </summary>
        public static KnightSkillGDSProtoBuf Instance
        {
            get
            {
                if (_sInstance == null)
                {
                    _sInstance = new KnightSkillGDSProtoBuf();
                    _sInstance.Init();
                }

                return _sInstance;
            }
        }

        /// <summary>
        /// Through the base path helpers, this name gives the cache file KnightSkillGDS.bytes and
        /// the Resources path Data/KnightSkillGDS.
        /// </summary>
        protected override string GetFileName()
        {
            return "KnightSkillGDS";
        }

        /// <summary>
        /// Rebuilt by each ParseGDSData run; after parsing, each list holds its skill types in
        /// ascending order.
        /// </summary>
        Dictionary<Constant.RareLevel, List<int>> mRare2SkillTypes = new Dictionary<Constant.RareLevel, List<int>>();  // 稀有度 和 SkillType 列表

        protected override void ParseGDSData(byte[] bytes)
        {
            base.ParseGDSData(bytes);

            MemoryStream ms = new MemoryStream(bytes);
            try
            {
                // Both lookups are cleared before deserializing, so a blob that fails to decode
                // leaves them empty and does not keep the previous load.
                mData.Clear();
                mRare2SkillTypes.Clear();

                PB_GDS_KnightSkills knightSkills = ProtoBuf.Serializer.Deserialize<PB_GDS_KnightSkills>(ms);
                foreach (var knightSkillData in knightSkills.knightSkills)
                {
                    int skillType = knightSkillData.skillType;
                    // For a duplicate skillType, an error is logged and the later record replaces
                    // the earlier one in mData. The skillType is still appended to its rarity list
                    // again. Example: two records with skillType 7 and rare 2 leave mData[7] as
                    // the second record and two 7s in the rare-2 list.
                    if (mData.ContainsKey(skillType))
                    {
                        Debug.LogError("GDS_KnightSkill_Protocol.PB_GDS_KnightSkill have Duplicated key: " + skillType);
                        mData[skillType] = knightSkillData;   // 覆盖
                    }
                    else
                    {
                        mData.Add(skillType, knightSkillData);
                    }

                    if (knightSkillData.rare >= 1 || knightSkillData.rare < 5)
                    {
                        // 创建 稀有度 对 技能 的映射
                        List<int> skillTypes;
                        Constant.RareLevel rareLev = (Constant.RareLevel)knightSkillData.rare;
                        if (mRare2SkillTypes.TryGetValue(rareLev, out skillTypes))
                        {
                            if (skillTypes == null)
                            {
                                skillTypes = new List<int>();
                            }

                            skillTypes.Add(knightSkillData.skillType);
                        }
                        else
                        {
                            mRare2SkillTypes.Add(rareLev, new List<int>() { knightSkillData.skillType });
                        }
                    }
                    else
                        Debug.LogError(string.Format("Skilltype {0} got an unknown rare lev : {1}", knightSkillData.skillType, knightSkillData.rare));
                }

                // 技能ID 从小到大 排序
                foreach (var item in mRare2SkillTypes)
                {
                    if (item.Value != null)
                    {
                        // Sorts each list ascending by skill type, so [12, 3, 7] becomes [3, 7,
                        // 12].
                        item.Value.Sort((i1, i2) => { return (i1 < i2) ? -1 : 1; });
                    }
                }
            }
            catch (Exception ex)
            {
                // Any deserialize or indexing error is logged together with its stack trace and is
                // not rethrown.
                Debug.Log("ParseGDSData knight skill :" + ex.Message);
                Debug.Log(ex.StackTrace);
            }
        }

        /// <summary>
        /// One record per skillType; when keys are duplicated, the last record parsed wins.
        /// </summary>
        Dictionary<int, PB_GDS_KnightSkill> mData = new Dictionary<int, PB_GDS_KnightSkill>();  // key=skillType
        public bool GetSkillDataBySkillType(int skillType, out PB_GDS_KnightSkill skillData)
        {
            return mData.TryGetValue(skillType, out skillData);
        }

        /// <summary>
        /// Returns the record's skillBook, or 0 when the skillType is not in mData.
        /// </summary>
        public int GetSkillIconID(int skillType)
        {
            PB_GDS_KnightSkill skillData;
            if (GetSkillDataBySkillType(skillType, out skillData))
            {
                return skillData.skillBook;
            }
            return 0;
        }

        public bool GetSkillTypesByRare(Constant.RareLevel rareLev, out List<int> skillTypes)
        {
            return mRare2SkillTypes.TryGetValue(rareLev, out skillTypes);
        }

        public bool GetSkillsByRare(Constant.RareLevel rareLev, out PB_GDS_KnightSkill[] skills)
        {
            // skills is set to an empty array first, so it is never null when the method returns
            // false. On success the array follows the ascending order of the rarity list. A listed
            // skillType with no record gets a new default PB_GDS_KnightSkill in its slot, so the
            // array length always equals the list count.
            skills = new PB_GDS_KnightSkill[0];

            List<int> skillTypes;
            if (mRare2SkillTypes.TryGetValue(rareLev, out skillTypes))
            {
                if (skillTypes == null)
                {
                    return false;
                }

                skills = new PB_GDS_KnightSkill[skillTypes.Count];

                for (int i = 0, count = skillTypes.Count; i < count; i++)
                {
                    PB_GDS_KnightSkill skill;
                    if (GetSkillDataBySkillType(skillTypes[i], out skill))
                    {
                        skills[i] = skill;
                    }
                    else
                    {
                        skills[i] = new PB_GDS_KnightSkill();
                    }
                }

                return true;
            }

            return false;
        }

        //遍历所有武将技能【用于5星武将技能检查】
        public Dictionary<int, PB_GDS_KnightSkill>.Enumerator GetDataEnumerator()   // key=skillType
        {
            return mData.GetEnumerator();
        }

        /// <summary>
        /// Reads skill type 14 through KnightSkillGDS.Instance. It returns the val of the first
        /// Definition in the first Effect whose effectLevel equals effectLev and that has at least
        /// one Definition, or 0 when none qualifies. Example: with effects at levels 1 and 2,
        /// effectLev 2 returns the level-2 effect's first val.
        /// </summary>
        public int GetMoraleUpwardPersent(int effectLev)
        {
            int persent = 0;
            int SkillType = 14;
            PB_GDS_KnightSkill skillData;
            if (KnightSkillGDS.Instance.GetSkillDataBySkillType(SkillType, out skillData))
            {
                foreach (var skilleffect in skillData.skillEffects)
                {
                    if (skilleffect.effectLevel == effectLev)
                    {
                        if (skilleffect.effectDetails.Count > 0)
                        {
                            persent = skilleffect.effectDetails[0].val;
                            break;
                        }
                    }
                }
            }
            return persent;
        }
    }
}
