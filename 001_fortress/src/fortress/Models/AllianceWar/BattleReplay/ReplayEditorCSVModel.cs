/*
 * Builds ReplayData from a CSV text asset in Resources, chosen by attackWin, on the first
 * GetReplayData call, then caches it. Each CSV row becomes one EntityInfoData by matching JsonName
 * names to column headers through JsonFx type coercion. Each column from "round1" onward becomes
 * one round, where every row with a positive value adds an EntityRoundData holding that row's id.
 * The result is logged as JSON.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using JsonFx.Json;
using System;
using System.Reflection;

namespace fortress.Models.AllianceWar.BattleReplay
{
	/// <summary>
	/// 联盟战斗回放数据实现，测试数据CSV配置
	/// </summary>
	public class ReplayEditorCSVModel : MonoBehaviour,IReplayModel 
	{
		private static readonly string LOAD_PATH = "Data/TestData/";
		
		private ReplayData data;

		public bool attackWin;

		public ReplayData GetReplayData ()
		{
			if(data == null)
			{
				CSVFile file =new CSVFile();
				// If the asset is missing, textTable is null and the next line throws.
				TextAsset textTable = (TextAsset)Resources.Load(LOAD_PATH+(attackWin?"attackWin":"defendWin"), typeof(TextAsset));
				file.Populate(true,textTable.text);
				data = new ReplayData();
				data.entityInfoData = new List<EntityInfoData>();
				for(int i=0;i<file.RecordCount;i++)
				{
					data.entityInfoData.Add(GetObject(typeof(EntityInfoData),file,i) as EntityInfoData);
				}
				data.allEntityRoundData = new List<IList<EntityRoundData>>();
				// IndexOf gives -1 without a "round1" column, and the i>0 test then skips the
				// loop. For example, if round1 is column 9 and round2 is column 10, they become
				// rounds 0 and 1.
				int ziduanStart = file.Headers.IndexOf("round1");
				for(int i=ziduanStart;i<file.HeaderCount&&i>0;i++)
				{
					for(int j=0;j<file.RecordCount;j++)
					{
						string intString = file[j,i];
						// Convert.ToInt32 throws FormatException on non-numeric or empty text.
						int hp = Convert.ToInt32(intString);
						// Zero or negative values are left out, so that entity has no entry in
						// that round.
						if(hp<=0) continue;
						AddRoundData(data.allEntityRoundData,i-ziduanStart,new EntityRoundData(file[j,"id"],hp));
					}	
				}
				Debug.Log(JsonWriter.Serialize(data));
			}
			return data;
		}


		/// <summary>
		/// At most one list is appended per call, so this works only while round is no greater than
		/// the current Count.
		/// </summary>
		void AddRoundData (IList<IList<EntityRoundData>> allRoundData,int round,EntityRoundData roundData)
		{
			if(allRoundData.Count<round+1)
			{
				allRoundData.Add(new List<EntityRoundData>());
			}
			allRoundData[round].Add(roundData);
		}

		/// <summary>
		/// Field names always come from EntityInfoData, while objectType picks the instance
		/// created. Each public field that is not JsonIgnore'd is looked up by its JsonName in the
		/// member map from InstantiateObject. The cell in the column of that name is then coerced
		/// to the member type and assigned.
		/// </summary>
		private object GetObject(Type objectType,CSVFile file,int row)
		{
			TypeCoercionUtility util = new TypeCoercionUtility();
			FieldInfo[] fieldInfos = typeof(EntityInfoData).GetFields();
			Dictionary<string,MemberInfo> props = null;
			object output = null;
			if (objectType != null)
			{
				output = util.InstantiateObject(objectType, out props);
				if (props != null)
				{
					foreach (FieldInfo field in fieldInfos)
					{
						if (!field.IsPublic)
						{
							continue;
						}

						if (JsonIgnoreAttribute.IsJsonIgnore(field))
						{
							continue;
						}

						string propertyName = JsonNameAttribute.GetJsonName(field);
						if (!string.IsNullOrEmpty(propertyName))
						{
							// find member
							MemberInfo member;
							Type memberType = TypeCoercionUtility.GetMemberInfo(props, propertyName, out member);

							// value
							object value = util.CoerceType(
								memberType, file[row,propertyName]);

							util.SetMemberValue(output, memberType, member, value);

						}
					}
				}
			}
			return output;

		}

	}
}
