/*
 * Loads the knight skill table from the CSV named knightSkillCSV and indexes it two ways: by skill
 * type, and by rarity level to a list of skill types sorted ascending. Instance builds the object
 * on first access and calls Init. ParseCSVData, overriding the GDS_CSV hook, reads every row
 * through ReadCSV before touching either index, then rebuilds both. The lookup methods, including
 * the icon and morale helpers, only read those two dictionaries.
 */
using System;
using System.Collections.Generic;

namespace fortress
{
	public class KnightSkillGDS : GDS_CSV
	{
		public KnightSkillGDS()
			: base()
		{
		}

		protected static KnightSkillGDS _sInstance;

		public static KnightSkillGDS Instance
		{
			get
			{
				if (_sInstance == null)
				{
					_sInstance = new KnightSkillGDS();
					_sInstance.Init();
				}
				return _sInstance;
			}
		}

		public override string GetFileName()
		{
			return "knightSkillCSV";
		}

		protected override void ParseCSVData(CSVReader csvReader)
		{
			base.ParseCSVData(csvReader);
			try
			{
				// Both indexes are cleared first, so a reparse replaces rather than merges.
				// ReadCSV finishes the whole table before any row is added, so a parse exception
				// leaves both indexes empty; it is logged and not rethrown.
				mData.Clear();
				mRare2SkillTypes.Clear();
				var skillTable = ReadCSV(csvReader);
				foreach (var skill in skillTable.knightSkills)
				{
					// For a repeated skill type, an error is logged and the later row replaces the
					// earlier one in mData, while the rarity list below still gets the type
					// appended again.
					if (mData.ContainsKey(skill.skillType))
					{
						UnityEngine.Debug.LogError("GDS_KnightSkill_Protocol.PB_GDS_KnightSkill have Duplicated key: " + skill.skillType);
						mData[skill.skillType] = skill;
					}
					else
					{
						mData.Add(skill.skillType, skill);
					}
					// Only rarities 1 to 4 are indexed; a row with rare 0 or 5 is logged but stays
					// reachable by skill type.
					if (skill.rare >= 1 && skill.rare < 5)
					{
						List<int> skillTypes;
						var key = (Constant.RareLevel)skill.rare;
						if (mRare2SkillTypes.TryGetValue(key, out skillTypes))
						{
							if (skillTypes == null)
							{
								skillTypes = new List<int>();
							}
							skillTypes.Add(skill.skillType);
						}
						else
						{
							mRare2SkillTypes.Add(key, new List<int> { skill.skillType });
						}
					}
					else
					{
						UnityEngine.Debug.LogError(string.Format("Skilltype {0} got an unknown rare lev : {1}", skill.skillType, skill.rare));
					}
				}
				foreach (var entry in mRare2SkillTypes)
				{
					if (entry.Value != null)
					{
						// Sorts each rarity's skill types ascending, e.g. [12, 3, 7] becomes [3,
						// 7, 12].
						entry.Value.Sort(delegate(int i1, int i2)
						{
							if (i1 >= i2)
							{
								return 1;
							}
							return -1;
						});
					}
				}
			}
			catch (Exception e)
			{
				UnityEngine.Debug.Log("ParseGDSData knight skill :" + e.Message);
				UnityEngine.Debug.Log(e.StackTrace);
			}
		}

		private GDS_KnightSkill_Protocol.PB_GDS_KnightSkills ReadCSV(CSVReader reader)
		{
			var skillTable = new GDS_KnightSkill_Protocol.PB_GDS_KnightSkills();
			// The first record is read and discarded as the header row.
			reader.ReadNextRecord();
			while (reader.ReadNextRecord())
			{
				var skill = new GDS_KnightSkill_Protocol.PB_GDS_KnightSkill();
				// Column 2 is never read; columns 0, 1, 3 and 4 hold type, rarity, unique flag and
				// category.
				skill.skillType = Global.INT32(reader.Fields[0]);
				skill.rare = Global.INT32(reader.Fields[1]);
				skill.isUniq = Global.ToBool(reader.Fields[3]);
				skill.category = Global.INT32(reader.Fields[4]);
				// An empty cell or "0" means none; otherwise the cell holds ';'-separated skill
				// types, e.g. "3;7" adds 3 and 7.
				if (!string.IsNullOrEmpty(reader.Fields[5]) && reader.Fields[5] != "0")
				{
					var preSkillParts = reader.Fields[5].Split(new[]
					{
						';'
					});
					for (var i = 0; i < preSkillParts.Length; i++)
					{
						skill.preSkill.Add(Global.INT32(preSkillParts[i]));
					}
				}
				// Each ';' item is type:level, e.g. "5:2;8:1" yields tech 5 at level 2 and tech 8
				// at level 1.
				if (!string.IsNullOrEmpty(reader.Fields[6]) && reader.Fields[6] != "0")
				{
					var preTechParts = reader.Fields[6].Split(new[]
					{
						';'
					});
					for (var j = 0; j < preTechParts.Length; j++)
					{
						var techPair = preTechParts[j].Split(new[]
						{
							':'
						});
						var tech = new GDS_KnightSkill_Protocol.PB_GDS_KnightSkill.Tech
						{
							techType = Global.INT32(techPair[0]),
							techLevel = Global.INT32(techPair[1])
						};
						skill.preTech.Add(tech);
					}
				}
				skill.costSkillPoint = Global.INT32(reader.Fields[7]);
				// Each ';' item is from-to:scrollType:scrollNum, e.g. "1-5:2:10" gives levels 1 to
				// 5, scroll type 2 and count 10.
				if (!string.IsNullOrEmpty(reader.Fields[8]) && reader.Fields[8] != "0")
				{
					var scrollParts = reader.Fields[8].Split(new[]
					{
						';'
					});
					for (var k = 0; k < scrollParts.Length; k++)
					{
						var scroll = new GDS_KnightSkill_Protocol.PB_GDS_KnightSkill.UpgradeScroll();
						var scrollFields = scrollParts[k].Split(new[]
						{
							':'
						});
						var levelRange = scrollFields[0].Split(new[]
						{
							'-'
						});
						scroll.fromLevel = Global.INT32(levelRange[0]);
						scroll.toLevel = Global.INT32(levelRange[1]);
						scroll.scrollType = Global.INT32(scrollFields[1]);
						scroll.scrollNum = Global.INT32(scrollFields[2]);
						skill.upgradeScrolls.Add(scroll);
					}
				}
				// Each ';' item is level-definitions, with definitions joined by '+' and each one
				// written as entity:category:action:val. For example, "2-x:1:3:40+y:1:1:5" gives
				// level 2 with two definitions, the first with val 40.
				if (!string.IsNullOrEmpty(reader.Fields[9]) && reader.Fields[9] != "0")
				{
					var effectParts = reader.Fields[9].Split(new[]
					{
						';'
					});
					for (var l = 0; l < effectParts.Length; l++)
					{
						var effect = new GDS_KnightSkill_Protocol.PB_GDS_KnightSkill.Effect();
						var levelAndDefinitions = effectParts[l].Split(new[]
						{
							 '-'
						});
						effect.effectLevel = Global.INT32(levelAndDefinitions[0]);
						var definitionParts = levelAndDefinitions[1].Split(new[]
						{
							'+'
						});
						for (var m = 0; m < definitionParts.Length; m++)
						{
							var definition = new GDS_KnightSkill_Protocol.PB_GDS_KnightSkill.Effect.Definition();
							var definitionFields = definitionParts[m].Split(new[]
							{
								':'
							});
							definition.entity = definitionFields[0];
							definition.category = Global.INT32(definitionFields[1]);
							definition.action = Global.INT32(definitionFields[2]);
							definition.val = Global.INT32(definitionFields[3]);
							effect.effectDetails.Add(definition);
						}
						skill.skillEffects.Add(effect);
					}
				}
				if (!string.IsNullOrEmpty(reader.Fields[10]) && reader.Fields[10] != "0")
				{
					var starEffectParts = reader.Fields[10].Split(new[]
					{
						';'
					});
					for (var n = 0; n < starEffectParts.Length; n++)
					{
						skill.starEffects.Add(Global.INT32(starEffectParts[n]));
					}
				}
				if (!string.IsNullOrEmpty(reader.Fields[11]) && reader.Fields[11] != "0")
				{
					// Slot numbers come from position, 1-based: "10;20" gives slot 1 weight 10 and
					// slot 2 weight 20. The price weights below follow the same rule.
					var freeSlotParts = reader.Fields[11].Split(new[]
					{
						';'
					});
					for (var freeIndex = 0; freeIndex < freeSlotParts.Length; freeIndex++)
					{
						var freeSlot = new GDS_KnightSkill_Protocol.PB_GDS_KnightSkill.SlotWeight
						{
							slot = freeIndex + 1,
							weight = Global.INT32(freeSlotParts[freeIndex])
						};
						skill.freeSlotWeights.Add(freeSlot);
					}
				}
				if (!string.IsNullOrEmpty(reader.Fields[12]) && reader.Fields[12] != "0")
				{
					var priceSlotParts = reader.Fields[12].Split(new[]
					{
						';'
					});
					for (var priceIndex = 0; priceIndex < priceSlotParts.Length; priceIndex++)
					{
						var priceSlot = new GDS_KnightSkill_Protocol.PB_GDS_KnightSkill.SlotWeight
						{
							slot = priceIndex + 1,
							weight = Global.INT32(priceSlotParts[priceIndex])
						};
						skill.priceSlotWeights.Add(priceSlot);
					}
				}
				// Column 13 is the value GetSkillIconID returns.
				skill.skillBook = Global.INT32(reader.Fields[13]);
				skillTable.knightSkills.Add(skill);
			}
			return skillTable;
		}

		public bool GetSkillDataBySkillType(int skillType, out GDS_KnightSkill_Protocol.PB_GDS_KnightSkill skillData)
		{
			return mData.TryGetValue(skillType, out skillData);
		}

		public int GetSkillIconID(int skillType)
		{
			GDS_KnightSkill_Protocol.PB_GDS_KnightSkill skill;
			if (GetSkillDataBySkillType(skillType, out skill))
			{
				return skill.skillBook;
			}
			// Returns 0 when the skill type is not loaded.
			return 0;
		}

		public bool GetSkillTypesByRare(Constant.RareLevel rareLev, out List<int> skillTypes)
		{
			return mRare2SkillTypes.TryGetValue(rareLev, out skillTypes);
		}

		public bool GetSkillsByRare(Constant.RareLevel rareLev, out GDS_KnightSkill_Protocol.PB_GDS_KnightSkill[] skills)
		{
			// Starts as an empty array, so callers get a non-null result even when the rarity is
			// absent and false is returned.
			skills = new GDS_KnightSkill_Protocol.PB_GDS_KnightSkill[0];
			List<int> list;
			if (mRare2SkillTypes.TryGetValue(rareLev, out list))
			{
				if (list == null)
				{
					return false;
				}
				skills = new GDS_KnightSkill_Protocol.PB_GDS_KnightSkill[list.Count];
				for (int i = 0, count = list.Count; i < count; i++)
				{
					GDS_KnightSkill_Protocol.PB_GDS_KnightSkill skill;
					if (GetSkillDataBySkillType(list[i], out skill))
					{
						skills[i] = skill;
					}
					else
					{
						// An indexed type missing from mData gets a blank record, keeping the
						// array the same length and order as the rarity list.
						skills[i] = new GDS_KnightSkill_Protocol.PB_GDS_KnightSkill();
					}
				}
				return true;
			}
			return false;
		}

		public Dictionary<int, GDS_KnightSkill_Protocol.PB_GDS_KnightSkill>.Enumerator GetDataEnumerator()
		{
			return mData.GetEnumerator();
		}

		public int GetMoraleUpwardPersent(int effectLev)
		{
			var result = 0;
			// Reads skill type 14's effect for the requested level and returns the val of its
			// first definition, or 0 when the skill, the level or any definition is missing.
			var moraleSkillType = 14;
			GDS_KnightSkill_Protocol.PB_GDS_KnightSkill skill;
			if (Instance.GetSkillDataBySkillType(moraleSkillType, out skill))
			{
				foreach (var skillEffect in skill.skillEffects)
				{
					if (skillEffect.effectLevel == effectLev && skillEffect.effectDetails.Count > 0)
					{
						result = skillEffect.effectDetails[0].val;
						break;
					}
				}
			}
			return result;
		}

		private Dictionary<int, GDS_KnightSkill_Protocol.PB_GDS_KnightSkill> mData = new Dictionary<int, GDS_KnightSkill_Protocol.PB_GDS_KnightSkill>();
		/// <summary>
		/// Maps rarity level 1 to 4 to its skill types in ascending order.
		/// </summary>
		private Dictionary<Constant.RareLevel, List<int>> mRare2SkillTypes = new Dictionary<Constant.RareLevel, List<int>>();
	}
}
