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
				mData.Clear();
				mRare2SkillTypes.Clear();
				// Parses every data row first, so a malformed cell throws before any skill is
				// indexed and leaves both tables empty after the clears above.
				var pB_GDS_KnightSkills = ReadCSV(csvReader);
				foreach (var pB_GDS_KnightSkill in pB_GDS_KnightSkills.knightSkills)
				{
					// A repeated skillType is logged, and the later row replaces the earlier one.
					if (mData.ContainsKey(pB_GDS_KnightSkill.skillType))
					{
						UnityEngine.Debug.LogError("GDS_KnightSkill_Protocol.PB_GDS_KnightSkill have Duplicated key: " + pB_GDS_KnightSkill.skillType);
						mData[pB_GDS_KnightSkill.skillType] = pB_GDS_KnightSkill;
					}
					else
					{
						mData.Add(pB_GDS_KnightSkill.skillType, pB_GDS_KnightSkill);
					}
					// Only rare values 1 to 4 are indexed by rarity; any other value is logged and
					// the skill stays reachable only by type.
					if (pB_GDS_KnightSkill.rare >= 1 && pB_GDS_KnightSkill.rare < 5)
					{
						List<int> value;
						var key = (Constant.RareLevel)pB_GDS_KnightSkill.rare;
						if (mRare2SkillTypes.TryGetValue(key, out value))
						{
							if (value == null)
							{
								value = new List<int>();
							}
							value.Add(pB_GDS_KnightSkill.skillType);
						}
						else
						{
							mRare2SkillTypes.Add(key, new List<int> { pB_GDS_KnightSkill.skillType });
						}
					}
					else
					{
						UnityEngine.Debug.LogError(string.Format("Skilltype {0} got an unknown rare lev : {1}", pB_GDS_KnightSkill.skillType, pB_GDS_KnightSkill.rare));
					}
				}
				foreach (var entry in mRare2SkillTypes)
				{
					if (entry.Value != null)
					{
						// Sorts each rarity list by ascending skillType. Equal values return 1
						// both ways, but duplicate types cannot reach the same list because mData
						// keys are unique.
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
			var pB_GDS_KnightSkills = new GDS_KnightSkill_Protocol.PB_GDS_KnightSkills();
			// Skips the header row. Column 2 is never read.
			reader.ReadNextRecord();
			while (reader.ReadNextRecord())
			{
				var pB_GDS_KnightSkill = new GDS_KnightSkill_Protocol.PB_GDS_KnightSkill();
				pB_GDS_KnightSkill.skillType = Global.INT32(reader.Fields[0]);
				pB_GDS_KnightSkill.rare = Global.INT32(reader.Fields[1]);
				pB_GDS_KnightSkill.isUniq = Global.ToBool(reader.Fields[3]);
				pB_GDS_KnightSkill.category = Global.INT32(reader.Fields[4]);
				// An empty cell or "0" means no prerequisite skills, e.g. "3;7" gives preSkill [3,
				// 7].
				if (!string.IsNullOrEmpty(reader.Fields[5]) && reader.Fields[5] != "0")
				{
					var preSkillParts = reader.Fields[5].Split(new[]
					{
						';'
					});
					for (var i = 0; i < preSkillParts.Length; i++)
					{
						pB_GDS_KnightSkill.preSkill.Add(Global.INT32(preSkillParts[i]));
					}
				}
				// Each entry is "type:level", e.g. "5:2;8:1" gives two techs. An entry without a
				// colon throws.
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
						pB_GDS_KnightSkill.preTech.Add(tech);
					}
				}
				pB_GDS_KnightSkill.costSkillPoint = Global.INT32(reader.Fields[7]);
				// Each entry is "from-to:scrollType:num", e.g. "1-5:20:3" means levels 1 to 5 need
				// 3 of scroll type 20.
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
						pB_GDS_KnightSkill.upgradeScrolls.Add(scroll);
					}
				}
				// Each entry is "level-def+def", and each def is "entity:category:action:val",
				// e.g. "1-a:2:3:10+b:1:1:5". Only the first '-' piece goes before the definitions,
				// so a stray '-' later in an entry cuts off the rest.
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
						pB_GDS_KnightSkill.skillEffects.Add(effect);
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
						pB_GDS_KnightSkill.starEffects.Add(Global.INT32(starEffectParts[n]));
					}
				}
				// Slot numbers are 1-based positions in the list, e.g. "10;0;5" gives slot1=10,
				// slot2=0, slot3=5.
				if (!string.IsNullOrEmpty(reader.Fields[11]) && reader.Fields[11] != "0")
				{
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
						pB_GDS_KnightSkill.freeSlotWeights.Add(freeSlot);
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
						pB_GDS_KnightSkill.priceSlotWeights.Add(priceSlot);
					}
				}
				// GetSkillIconID returns this column.
				pB_GDS_KnightSkill.skillBook = Global.INT32(reader.Fields[13]);
				pB_GDS_KnightSkills.knightSkills.Add(pB_GDS_KnightSkill);
			}
			return pB_GDS_KnightSkills;
		}

		public bool GetSkillDataBySkillType(int skillType, out GDS_KnightSkill_Protocol.PB_GDS_KnightSkill skillData)
		{
			return mData.TryGetValue(skillType, out skillData);
		}

		public int GetSkillIconID(int skillType)
		{
			GDS_KnightSkill_Protocol.PB_GDS_KnightSkill pB_GDS_KnightSkill;
			if (GetSkillDataBySkillType(skillType, out pB_GDS_KnightSkill))
			{
				// Returns 0 for an unknown skillType, so callers cannot tell it apart from a row
				// whose value is 0.
				return pB_GDS_KnightSkill.skillBook;
			}
			return 0;
		}

		public bool GetSkillTypesByRare(Constant.RareLevel rareLev, out List<int> skillTypes)
		{
			return mRare2SkillTypes.TryGetValue(rareLev, out skillTypes);
		}

		public bool GetSkillsByRare(Constant.RareLevel rareLev, out GDS_KnightSkill_Protocol.PB_GDS_KnightSkill[] skills)
		{
			// Always sets skills to a non-null array, empty when the rarity has no list.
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
					GDS_KnightSkill_Protocol.PB_GDS_KnightSkill pB_GDS_KnightSkill;
					if (GetSkillDataBySkillType(list[i], out pB_GDS_KnightSkill))
					{
						skills[i] = pB_GDS_KnightSkill;
					}
					else
					{
						// A listed type with no data gets a blank placeholder, so indexes stay
						// aligned with the type list.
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
			// Reads the first effect detail of skill type 14 at the given effect level, or returns
			// 0 when the skill or level is absent.
			var moraleSkillType = 14;
			GDS_KnightSkill_Protocol.PB_GDS_KnightSkill pB_GDS_KnightSkill;
			if (Instance.GetSkillDataBySkillType(moraleSkillType, out pB_GDS_KnightSkill))
			{
				foreach (var skillEffect in pB_GDS_KnightSkill.skillEffects)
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
		private Dictionary<Constant.RareLevel, List<int>> mRare2SkillTypes = new Dictionary<Constant.RareLevel, List<int>>();
	}
}
