/*
 * Draws and animates the map markers and route lines for every march of the player's cities, for
 * both a 3D map and a flat 2D map. The expected order is init, which reads the city list and
 * starting march counts, then setTileWH, which supplies tile geometry and sets isInitDone; Update
 * does nothing before that. Each frame Update reads every city's movement list, creates a marker
 * and line the first time a march id appears (AddObj) and maps the march status to a move state.
 * In 2D the marker position is computed here from the remaining time; in 3D that work goes to
 * MapMoveAnim.UpdateAnim and MapMoveLineCurve.CalcDistance. Once per whole second, objects for
 * marches that left the lists are destroyed. All per-march objects live in dictionaries keyed by
 * march id, with fight effects in a separate table.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Boo.Lang;
using Boo.Lang.Runtime;
using fortress;
using fortress.Controllers.AllianceWar;
using fortress.Models.AllianceWar;
using UnityEngine;
using UnityScript.Lang;
using Array = UnityScript.Lang.Array;

[Serializable]
public class MapMoveAnimMgr : MonoBehaviour
{
	/// <summary>
	/// Created lazily by instance() and set back to null by RestartCallable, so the next instance()
	/// call builds a fresh manager.
	/// </summary>
	[NonSerialized]
	private static MapMoveAnimMgr singleton;

	/// <summary>
	/// Marker per march id. AddObj uses the presence of a key to decide whether to create objects,
	/// and the bulk operations and cleanups walk its keys.
	/// </summary>
	private Dictionary<int, MapMoveAnim> MoveObjDic;

	/// <summary>
	/// March id to the fromCityId recorded in AddObj; checkUpdateObjList uses it to find markers
	/// that belong to a city, and delObj removes the entry.
	/// </summary>
	private Hashtable MarchIdsToCity;

	public GameObject troopObjPrefab;

	/// <summary>
	/// Movement list of the city currently being processed in Update; checkUpdateObjList reads this
	/// field, so it must be assigned before that call.
	/// </summary>
	private Array curMovementList;

	public GameObject troopObj3D;

	public GameObject lineObjPrefab;

	/// <summary>
	/// Only one of lineObjDic and lineObj2DDic is filled, chosen by m_b3d when the march is added.
	/// </summary>
	private Dictionary<int, MapMoveLineCurve> lineObjDic;

	private Dictionary<int, MapMoveLineAnim> lineObj2DDic;

	/// <summary>
	/// Movement count per city index, parallel to cityIdArray; it holds the count from the previous
	/// frame so checkUpdateObjList can detect a drop.
	/// </summary>
	private Array marchNum;

	private HashObject seed;

	/// <summary>
	/// Tile size and map origin in world units, all zero until setTileWH is called.
	/// </summary>
	private float tileWorldWidth;

	private float tileWorldHeight;

	private float xOrg;

	private float yOrg;

	/// <summary>
	/// City ids in the same order as the getCitiesNumber loop; Update indexes it by that loop
	/// counter, so init must fill it first.
	/// </summary>
	private Array cityIdArray;

	/// <summary>
	/// Static and set only by setTileWH; Update returns at once while it is false.
	/// </summary>
	[NonSerialized]
	public static bool isInitDone;

	/// <summary>
	/// Running clock in seconds: reset to the whole unixtime at each new second, then advanced by
	/// Time.deltaTime every frame.
	/// </summary>
	private double timeRemainingMS;

	/// <summary>
	/// Last whole unixtime seen; when GameMain.unixtime() moves past it, Update treats the frame as
	/// a new second.
	/// </summary>
	private long lastUnixTime;

	/// <summary>
	/// Extra z offset added to the 2D marker position.
	/// </summary>
	private float moveObjOffset;

	public GameObject m_marchLine3D;

	private GameObject m_fightAnim;

	/// <summary>
	/// March id to a live fight effect instance; every add is guarded by Contains, so there is at
	/// most one per march.
	/// </summary>
	private Hashtable m_showFightArray;

	/// <summary>
	/// Copied from Data.b3D in init and chooses between the 3D and 2D paths everywhere.
	/// </summary>
	private bool m_b3d;

	/// <summary>
	/// Update is skipped while false; SetFront sets it and init resets it to true.
	/// </summary>
	private bool m_bFront;

	/// <summary>
	/// Knight numbers above this value (16) take their general texture with city order 0 in AddObj.
	/// </summary>
	private int newKnight;

	private MarchVO siegeMvo;

	/// <summary>
	/// Cached by GetAllianceWarSiege from the alliance war controller on every call.
	/// </summary>
	private AlliWarDataClass.SiegeData siegeData;

	private MapMoveAnimData moveAnimData;

	public MapMoveAnimMgr()
	{
		// The dictionaries are created here because init only clears them.
		MoveObjDic = new Dictionary<int, MapMoveAnim>();
		lineObjDic = new Dictionary<int, MapMoveLineCurve>();
		lineObj2DDic = new Dictionary<int, MapMoveLineAnim>();
		moveObjOffset = 0.7f;
		newKnight = 16;
	}

	static MapMoveAnimMgr()
	{
	}

	public virtual void SetFront(bool bFront)
	{
		m_bFront = bFront;
	}

	/// <summary>
	/// Lazily creates the singleton and registers a restart callback with each new instance, so a
	/// game restart drops the old manager.
	/// </summary>
	public static MapMoveAnimMgr instance()
	{
		if (singleton == null)
		{
			singleton = new MapMoveAnimMgr();
			GameMain.instance().resgisterRestartFunc(new RestartCallable());
		}
		return singleton;
	}

	/// <summary>
	/// Prepares state for Update: fresh tables, the city id list and the starting movement counts
	/// that give checkUpdateObjList a baseline for its first comparison.
	/// </summary>
	public virtual void init()
	{
		seed = GameMain.instance().getSeed();
		MarchIdsToCity = new Hashtable();
		m_showFightArray = new Hashtable();
		MoveObjDic.Clear();
		lineObjDic.Clear();
		lineObj2DDic.Clear();
		cityIdArray = new Array();
		curMovementList = new Array();
		marchNum = new Array();
		HashObject cities = seed["cities"];
		HashObject cityInfo = null;
		for (int i = 0; i < GameMain.instance().getCitiesNumber(); i++)
		{
			// City entries are looked up by position i, and entry 0 of each city supplies the city
			// id used throughout.
			cityInfo = cities[RuntimeServices.op_Addition(global::fortress.Global.ap, i)];
			cityIdArray.Add(global::fortress.Global.INT32(cityInfo[RuntimeServices.op_Addition(global::fortress.Global.ap, 0)]));
			// Starting count per city. For example, a city with 3 moving marches stores 3, so a
			// later list of 2 triggers cleanup.
			marchNum.Add(((RallyPoint.instance().getMoveMentList(global::fortress.Global.INT32(cityInfo[RuntimeServices.op_Addition(global::fortress.Global.ap, 0)])) as Array).length));
		}
		// Fight effect prefab, instantiated when a march reaches status 5 on the 3D map.
		m_fightAnim = (GameObject)Resources.Load("Prefabs/Modle/AE_zhandou");
		m_b3d = global::fortress.Data.b3D;
		m_bFront = true;
	}

	/// <summary>
	/// Scans the player's cities for one whose coordinates match exactly, using float equality;
	/// returns false when GameMain is missing or nothing matches.
	/// </summary>
	private bool IfCoorHasCity(float xCoor, float yCoor)
	{
		if (GameMain.instance() == null)
		{
			return false;
		}
		HashObject gameSeed = GameMain.instance().getSeed();
		HashObject cities = gameSeed["cities"];
		HashObject cityInfo = null;
		for (int i = 0; i < GameMain.instance().getCitiesNumber(); i++)
		{
			cityInfo = cities[RuntimeServices.op_Addition(global::fortress.Global.ap, i)];
			Vector2 curCityCoor = GameMain.instance().getCurCityCoor(global::fortress.Global.INT32(cityInfo[RuntimeServices.op_Addition(global::fortress.Global.ap, 0)]));
			if (curCityCoor.x == xCoor && curCityCoor.y == yCoor)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Builds a march record for the alliance war siege, but only while curTime lies in the
	/// inclusive window from siegeEndTime to siegeMarchEndTime and the siege has troops; otherwise
	/// it returns null. Id -1 tells AddObj to take the start from the siege coordinates instead of
	/// a city. Example: siegeEndTime 100 and siegeMarchEndTime 160 give needed 60, status 1 until
	/// time 160 and status 5 at exactly 160.
	/// </summary>
	public virtual MarchVO GetAllianceWarSiege(long curTime)
	{
		siegeData = SingletonMonoBehaviour<AllianceWarController>.Instance.SiegeData;
		MarchVO marchVO = null;
		if (!RuntimeServices.EqualityOperator(siegeData, null) && curTime >= siegeData.siegeEndTime && curTime <= siegeData.siegeMarchEndTime)
		{
			marchVO = new MarchVO();
			marchVO.marchId = -1;
			marchVO.fromXCoord = siegeData.siegeFromXCoord;
			marchVO.fromYCoord = siegeData.siegeFromYCoord;
			marchVO.toXCoord = siegeData.siegeAttackXCoord;
			marchVO.toYCoord = siegeData.siegeAttackYCoord;
			marchVO.marchType = 13;
			marchVO.marchStatus = 1;
			marchVO.needed = siegeData.siegeMarchEndTime - siegeData.siegeEndTime;
			marchVO.endTime = siegeData.siegeMarchEndTime;
			if (curTime == siegeData.siegeMarchEndTime)
			{
				marchVO.marchStatus = 5;
			}
			if (siegeData.troops.Count <= 0)
			{
				marchVO = null;
			}
		}
		return marchVO;
	}

	/// <summary>
	/// Runs the per-frame steps of Update for one siege march from GetAllianceWarSiege, using the
	/// record's own start coordinates instead of a city's.
	/// </summary>
	public virtual void UpdateAllianceWarSiege(MarchVO mvo)
	{
		MapMoveAnimMgr mapMoveAnimMgr = this;
		Vector2 fromCoor = default(Vector2);
		Vector2 toCoor = default(Vector2);
		fromCoor = new Vector2(mvo.fromXCoord, mvo.fromYCoord);
		toCoor = new Vector2(mvo.toXCoord, mvo.toYCoord);
		// AddObj does nothing if the id is known, so the dictionary lookups that follow find the
		// objects it created.
		mapMoveAnimMgr.AddObj(mvo);
		MapMoveAnim mapMoveAnim = MoveObjDic[mvo.marchId];
		MapMoveLineCurve mapMoveLineCurve = null;
		MapMoveLineAnim mapMoveLineAnim = null;
		if (m_b3d)
		{
			mapMoveLineCurve = lineObjDic[mvo.marchId];
		}
		else
		{
			mapMoveLineAnim = lineObj2DDic[mvo.marchId];
		}
		switch (mvo.marchStatus)
		{
		case 1:
			mapMoveAnim.setMoveState(Constant.MoveState.START);
			if (!m_b3d)
			{
				mapMoveLineAnim.setMoveState(Constant.MoveState.START);
			}
			else
			{
				mapMoveLineCurve.SetMoveState(Constant.MoveState.START);
			}
			break;
		case 5:
		{
			mapMoveAnim.setMoveState(Constant.MoveState.SIEGE);
			// The fight effect is spawned only once per march id while it stays in the table.
			if (m_b3d && !m_showFightArray.Contains(mvo.marchId))
			{
				GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(m_fightAnim);
				// The effect is placed at the destination tile in x and z, keeping the prefab's y;
				// tile coordinates are used directly, without the xOrg/yOrg origin or the
				// minus-one shift used for 2D markers.
				float num = (gameObject.transform.localPosition = new Vector3(tileWorldWidth * toCoor.x, gameObject.transform.localPosition.y, -tileWorldHeight * toCoor.y)).x;
				Vector3 fightPos = gameObject.transform.localPosition;
				float num2 = (fightPos.z = 0f - tileWorldHeight * toCoor.y);
				Vector3 vector6 = (gameObject.transform.localPosition = fightPos);
				m_showFightArray.Add(mvo.marchId, gameObject);
			}
			if (m_b3d)
			{
				mapMoveLineCurve.SetMoveState(Constant.MoveState.SIEGE);
			}
			break;
		}
		}
		// Seconds until arrival on the fractional clock. Example: clock 1000.3 and endTime 1010
		// give 9.7.
		double secondsLeft = (double)mvo.endTime - timeRemainingMS;
		if (!m_b3d)
		{
			// Speed in tiles per second. Example: from (10,10) to (20,10) with needed 10 gives
			// (1,0), so 4 seconds left places the marker at tile x 16.
			Vector2 tilesPerSecond = new Vector2((toCoor.x - fromCoor.x) / global::fortress.Global.FLOAT(mvo.needed), (toCoor.y - fromCoor.y) / global::fortress.Global.FLOAT(mvo.needed));
			float markerTileX = toCoor.x;
			float markerTileY = toCoor.y;
			// Once the end time has passed, secondsLeft is negative and the marker stays on the
			// destination.
			if (secondsLeft >= 0.0)
			{
				markerTileX = (float)((double)toCoor.x - secondsLeft * (double)tilesPerSecond.x);
				markerTileY = (float)((double)toCoor.y - secondsLeft * (double)tilesPerSecond.y);
			}
			if (mvo.marchStatus == 5)
			{
				markerTileX = toCoor.x;
				markerTileY = toCoor.y;
			}
			// transform.position returns a copy, so x and z are each written by assigning a whole
			// vector back. World x is xOrg + tileWorldWidth * (tileX - 1), and z counts down from
			// yOrg because map y grows toward negative z.
			float num6 = (mapMoveAnim.transform.position = new Vector3(xOrg + tileWorldWidth * (markerTileX - 1f), mapMoveAnim.transform.position.y, mapMoveAnim.transform.position.z)).x;
			Vector3 markerPos = mapMoveAnim.transform.position;
			float num7 = (markerPos.z = yOrg - tileWorldHeight * (markerTileY - 1f) + moveObjOffset);
			Vector3 vector9 = (mapMoveAnim.transform.position = markerPos);
		}
		else
		{
			mapMoveAnim.UpdateAnim(secondsLeft, mvo.needed);
			mapMoveLineCurve.CalcDistance((float)secondsLeft);
		}
		if (!m_b3d)
		{
			UpdateLinePos(mvo, new Vector2(mapMoveAnim.transform.position.x, mapMoveAnim.transform.position.z));
		}
	}

	/// <summary>
	/// Per-frame driver. It stops early before setTileWH, without GameMain, while not in front, or
	/// when the seed has closeMoveAnim set to 0; otherwise it updates every march of every city.
	/// </summary>
	public virtual void Update()
	{
		MapMoveAnimMgr mapMoveAnimMgr = this;
		if (!isInitDone)
		{
			return;
		}
		MapMoveAnim mapMoveAnim = null;
		MapMoveLineAnim mapMoveLineAnim = null;
		MapMoveLineCurve mapMoveLineCurve = null;
		Array existMarchIds = new Array();
		if (GameMain.instance() == null)
		{
			return;
		}
		if (!m_bFront)
		{
			return;
		}
		if (seed["closeMoveAnim"] != null && global::fortress.Global.INT32(seed["closeMoveAnim"].Value) == 0)
		{
			return;
		}
		bool isNewSecond = false;
		// The clock resyncs to server time once per whole second, and isNewSecond gates the
		// costlier removal passes.
		if (GameMain.unixtime() > lastUnixTime)
		{
			lastUnixTime = GameMain.unixtime();
			timeRemainingMS = GameMain.unixtime();
			isNewSecond = true;
		}
		timeRemainingMS += Time.deltaTime;
		for (int i = 0; i < GameMain.instance().getCitiesNumber(); i++)
		{
			// Stored in the field because checkUpdateObjList reads it on the next line.
			curMovementList = RallyPoint.instance().getMoveMentList(global::fortress.Global.INT32(cityIdArray[i]));
			if (isNewSecond)
			{
				mapMoveAnimMgr.checkUpdateObjList(i);
			}
			// Updated after the check, so the next comparison is against this frame's count.
			marchNum[i] = curMovementList.length;
			if (curMovementList.length <= 0)
			{
				continue;
			}
			for (int j = 0; j < curMovementList.length; j++)
			{
				MarchVO marchVO = curMovementList[j] as MarchVO;
				// The id is recorded before the type filter, so any object already held for a
				// skipped type (10, 17 or 11) is not removed by RemoveUnExistObjs.
				existMarchIds.Add(marchVO.marchId);
				if (marchVO.marchType == 10 || marchVO.marchType == 17 || marchVO.marchType == 11)
				{
					continue;
				}
				Vector2 fromCoor = default(Vector2);
				Vector2 toCoor = default(Vector2);
				fromCoor = GameMain.instance().getCurCityCoor(marchVO.fromCityId);
				toCoor = new Vector2(marchVO.toXCoord, marchVO.toYCoord);
				mapMoveAnimMgr.AddObj(marchVO);
				mapMoveAnim = MoveObjDic[marchVO.marchId];
				if (m_b3d)
				{
					mapMoveLineCurve = lineObjDic[marchVO.marchId];
				}
				else
				{
					mapMoveLineAnim = lineObj2DDic[marchVO.marchId];
				}
				// Maps the march status onto the marker and line move states; statuses without a
				// case hide the objects but keep them.
				switch (marchVO.marchStatus)
				{
				case 1:
				{
					mapMoveAnim.setMoveState(Constant.MoveState.START);
					if (!m_b3d)
					{
						mapMoveLineAnim.setMoveState(Constant.MoveState.START);
					}
					else
					{
						mapMoveLineCurve.SetMoveState(Constant.MoveState.START);
					}
					break;
				}
				case 5:
				{
					// Types 4, 3 and 14 use SIEGE and the rest SIEGE5, while a fight effect is
					// spawned only for types 4 and 14 on the 3D map.
					if (marchVO.marchType == 4 || marchVO.marchType == 3 || marchVO.marchType == 14)
					{
						mapMoveAnim.setMoveState(Constant.MoveState.SIEGE);
					}
					else
					{
						mapMoveAnim.setMoveState(Constant.MoveState.SIEGE5);
					}
					if (m_b3d && (marchVO.marchType == 4 || marchVO.marchType == 14) && !m_showFightArray.Contains(marchVO.marchId))
					{
						GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(m_fightAnim);
						float num = (gameObject.transform.localPosition = new Vector3(tileWorldWidth * toCoor.x, gameObject.transform.localPosition.y, -tileWorldHeight * toCoor.y)).x;
						Vector3 fightPos = gameObject.transform.localPosition;
						float num2 = (fightPos.z = 0f - tileWorldHeight * toCoor.y);
						Vector3 vector5 = (gameObject.transform.localPosition = fightPos);
						m_showFightArray.Add(marchVO.marchId, gameObject);
					}
					if (m_b3d)
					{
						mapMoveLineCurve.SetMoveState(Constant.MoveState.SIEGE);
					}
					break;
				}
				// In 2D a bigReinforce marker is hidden at this status; in 3D the fight effect of
				// the march is destroyed.
				case 2:
				{
					mapMoveAnim.setMoveState(Constant.MoveState.SIEGE5);
					if (!m_b3d)
					{
						if (marchVO.marchType == (int)March.MarchType.bigReinforce)
						{
							mapMoveAnim.EnableRender(false);
						}
						mapMoveLineAnim.setMoveState(Constant.MoveState.SIEGE5);
					}
					else
					{
						mapMoveLineCurve.SetMoveState(Constant.MoveState.SIEGE5);
						if (m_showFightArray.Contains(marchVO.marchId))
						{
							UnityEngine.Object.Destroy(m_showFightArray[marchVO.marchId] as GameObject);
							m_showFightArray.Remove(marchVO.marchId);
						}
					}
					break;
				}
				// In 2D the break skips the fight effect cleanup, which only the 3D path performs.
				case 10:
				{
					mapMoveAnim.setMoveState(Constant.MoveState.SIT_OUT);
					if (!m_b3d)
					{
						mapMoveLineAnim.setMoveState(Constant.MoveState.SIT_OUT);
						break;
					}
					mapMoveLineCurve.SetMoveState(Constant.MoveState.SIT_OUT);
					if (m_showFightArray.Contains(marchVO.marchId))
					{
						UnityEngine.Object.Destroy(m_showFightArray[marchVO.marchId] as GameObject);
						m_showFightArray.Remove(marchVO.marchId);
					}
					break;
				}
				// Returning marches: in 2D from and to are swapped so the position formula runs
				// from the destination back to the city; in 3D the curve is turned toward the
				// destination's world point and given the march's needed time as its speed.
				case 8:
				case 7:
				{
					if (!m_b3d)
					{
						fromCoor = new Vector2(marchVO.toXCoord, marchVO.toYCoord);
						toCoor = GameMain.instance().getCurCityCoor(marchVO.fromCityId);
						mapMoveLineAnim.setMoveState(Constant.MoveState.BACK);
					}
					else
					{
						mapMoveLineCurve = lineObjDic[marchVO.marchId];
						Vector3 newVec = new Vector3(tileWorldWidth * toCoor.x, 0f, (0f - tileWorldHeight) * toCoor.y);
						mapMoveLineCurve.ChangeDir(newVec);
						mapMoveLineCurve.SetMoveState(Constant.MoveState.BACK);
						mapMoveLineCurve.SetSpeed((int)marchVO.needed);
						if (m_showFightArray.Contains(marchVO.marchId))
						{
							UnityEngine.Object.Destroy(m_showFightArray[marchVO.marchId] as GameObject);
							m_showFightArray.Remove(marchVO.marchId);
						}
					}
					mapMoveAnim.setMoveState(Constant.MoveState.BACK);
					break;
				}
				// Status 0 destroys the march's objects; the code below still runs for this march
				// in the same frame.
				case 0:
					mapMoveAnimMgr.delObj(marchVO.marchId);
					break;
				default:
					mapMoveAnimMgr.deactiveObj(marchVO.marchId);
					break;
				}
				double secondsLeft = (double)marchVO.endTime - timeRemainingMS;
				if (!m_b3d)
				{
					Vector2 tilesPerSecond = new Vector2((toCoor.x - fromCoor.x) / global::fortress.Global.FLOAT(marchVO.needed), (toCoor.y - fromCoor.y) / global::fortress.Global.FLOAT(marchVO.needed));
					float markerTileX = toCoor.x;
					float markerTileY = toCoor.y;
					if (secondsLeft >= 0.0)
					{
						markerTileX = (float)((double)toCoor.x - secondsLeft * (double)tilesPerSecond.x);
						markerTileY = (float)((double)toCoor.y - secondsLeft * (double)tilesPerSecond.y);
					}
					// Statuses 10, 2 and 5 pin the 2D marker on the destination regardless of
					// time.
					if (marchVO.marchStatus == 10 || marchVO.marchStatus == 2 || marchVO.marchStatus == 5)
					{
						markerTileX = toCoor.x;
						markerTileY = toCoor.y;
					}
					float num6 = (mapMoveAnim.transform.position = new Vector3(xOrg + tileWorldWidth * (markerTileX - 1f), mapMoveAnim.transform.position.y, mapMoveAnim.transform.position.z)).x;
					Vector3 markerPos = mapMoveAnim.transform.position;
					float num7 = (markerPos.z = yOrg - tileWorldHeight * (markerTileY - 1f) + moveObjOffset);
					Vector3 vector8 = (mapMoveAnim.transform.position = markerPos);
					// Status 10 also lifts the marker to height 3.11.
					if (marchVO.marchStatus == 10)
					{
						Vector3 raisedPos = mapMoveAnim.transform.position;
						raisedPos.y = 3.11f;
						mapMoveAnim.transform.position = raisedPos;
					}
				}
				else
				{
					mapMoveAnim.UpdateAnim(secondsLeft, marchVO.needed);
					mapMoveLineCurve.CalcDistance((float)secondsLeft);
				}
				if (!m_b3d)
				{
					UpdateLinePos(marchVO, new Vector2(mapMoveAnim.transform.position.x, mapMoveAnim.transform.position.z));
				}
			}
		}
		// Runs after all cities are walked, so existMarchIds holds every march id seen in this
		// tick.
		if (isNewSecond)
		{
			mapMoveAnimMgr.RemoveUnExistObjs(existMarchIds);
		}
	}

	/// <summary>
	/// Supplies the tile geometry used by every position formula, marks the manager ready and
	/// starts the clock at the current whole second. Example: origin (0,0) and 1 by 1 tiles put
	/// tile (3,2) at x 2, z -1 before the marker offset.
	/// </summary>
	public virtual void setTileWH(float xorg, float yorg, float width, float height)
	{
		tileWorldWidth = width;
		tileWorldHeight = height;
		xOrg = xorg;
		yOrg = yorg;
		isInitDone = true;
		timeRemainingMS = GameMain.unixtime();
		lastUnixTime = GameMain.unixtime();
	}

	/// <summary>
	/// Destroys every object whose march id no longer appears in any city's list. The keys are
	/// copied to a list first because delObj removes entries from MoveObjDic.
	/// </summary>
	private void RemoveUnExistObjs(Array existMarchIds)
	{
		MapMoveAnimMgr mapMoveAnimMgr = this;
		List<int> list = new List<int>(MoveObjDic.Keys);
		IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(list);
		while (enumerator.MoveNext())
		{
			int marchId = RuntimeServices.UnboxInt32(enumerator.Current);
			if (!_Global.IsValueInArray(existMarchIds, marchId))
			{
				mapMoveAnimMgr.delObj(marchId);
				UnityRuntimeServices.Update(enumerator, marchId);
			}
		}
	}

	/// <summary>
	/// Runs only when a city's movement count fell since the last frame. With an empty list it
	/// deletes every marker recorded for this city; otherwise a marker is deleted when every listed
	/// march has the marker's recorded city as fromCityId and none has its id, and the break
	/// deletes at most one marker per call. Example: a count going from 3 to 2 enters the scan.
	/// </summary>
	private void checkUpdateObjList(int index)
	{
		MapMoveAnimMgr mapMoveAnimMgr = this;
		if (global::fortress.Global.INT32(marchNum[index]) <= curMovementList.length)
		{
			return;
		}
		List<int> list = new List<int>(MoveObjDic.Keys);
		IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(list);
		while (enumerator.MoveNext())
		{
			int markerId = RuntimeServices.UnboxInt32(enumerator.Current);
			// Empty list: city ids are compared with the entry recorded in MarchIdsToCity by
			// AddObj.
			if (curMovementList.length == 0)
			{
				int cityId = global::fortress.Global.INT32(cityIdArray[index]);
				if (RuntimeServices.EqualityOperator(MarchIdsToCity[markerId], cityId))
				{
					mapMoveAnimMgr.delObj(markerId);
					UnityRuntimeServices.Update(enumerator, markerId);
				}
			}
			else
			{
				bool isAbsent = true;
				for (int i = 0; i < curMovementList.length; i++)
				{
					int marchId = (curMovementList[i] as MarchVO).marchId;
					int fromCityId = (curMovementList[i] as MarchVO).fromCityId;
					if (!RuntimeServices.EqualityOperator(fromCityId, MarchIdsToCity[markerId]))
					{
						isAbsent = false;
						break;
					}
					if ((curMovementList[i] as MarchVO).marchId == markerId)
					{
						isAbsent = false;
					}
				}
				if (isAbsent)
				{
					mapMoveAnimMgr.delObj(markerId);
					UnityRuntimeServices.Update(enumerator, markerId);
					break;
				}
			}
		}
	}

	/// <summary>
	/// Stretches a march's line between the target tile and the marker's current world point coor
	/// (x, z), centred on their midpoint. The length is the distance times 50 and the texture
	/// repeats once per 50 units in 3D or 23 units in 2D. Example: a 2-unit distance gives length
	/// 100 and a 2D repeat of about 4.35.
	/// </summary>
	private void UpdateLinePos(MarchVO mvo, Vector2 coor)
	{
		if (!lineObjDic.ContainsKey(mvo.marchId) && !lineObj2DDic.ContainsKey(mvo.marchId))
		{
			return;
		}
		GameObject gameObject = null;
		Vector2 targetPos = new Vector2(0f, 0f);
		float lineLength = 0f;
		Vector2 textureScale = new Vector2(0f, 0f);
		if (m_b3d)
		{
			gameObject = lineObjDic[mvo.marchId].gameObject;
			targetPos = new Vector2(xOrg + (float)mvo.toXCoord * tileWorldWidth, yOrg - (float)mvo.toYCoord * tileWorldHeight);
			gameObject.transform.position = new Vector3((targetPos.x + coor.x) / 2f, 3f, (targetPos.y + coor.y) / 2f);
			lineLength = Mathf.Sqrt(Mathf.Pow(((targetPos.y - coor.y) * 50f), 2f) + Mathf.Pow(((targetPos.x - coor.x) * 50f), 2f));
			gameObject.transform.localScale = new Vector3(lineLength, 1f, 40f);
			Vector3 localScale = gameObject.transform.localScale;
			textureScale = new Vector2(global::fortress.Global.FLOAT(localScale.x / 50f), 1f);
		}
		else
		{
			MapMoveLineAnim mapMoveLineAnim = lineObj2DDic[mvo.marchId];
			// In 2D only lines in the START or BACK state are reshaped; otherwise gameObject stays
			// null and the line keeps its current shape.
			if (mapMoveLineAnim.getMoveState() == Constant.MoveState.START || mapMoveLineAnim.getMoveState() == Constant.MoveState.BACK)
			{
				gameObject = mapMoveLineAnim.gameObject;
				// The 2D target uses the same minus-one tile shift and origin as the marker
				// position in Update, so both ends line up.
				targetPos = new Vector2(xOrg + (float)(mvo.toXCoord - 1) * tileWorldWidth, yOrg - (float)(mvo.toYCoord - 1) * tileWorldHeight);
				gameObject.transform.position = new Vector3((targetPos.x + coor.x) / 2f, 3.02f, (targetPos.y + coor.y) / 2f);
				lineLength = Mathf.Sqrt(Mathf.Pow(((targetPos.y - coor.y) * 50f), 2f) + Mathf.Pow(((targetPos.x - coor.x) * 50f), 2f));
				gameObject.transform.localScale = new Vector3(lineLength, 1f, 15f);
				Vector3 localScale2 = gameObject.transform.localScale;
				textureScale = new Vector2(global::fortress.Global.FLOAT(localScale2.x / 23f), 1f);
			}
		}
		if (gameObject != null)
		{
			gameObject.renderer.material.SetTextureScale("_MainTex", textureScale);
		}
	}

	/// <summary>
	/// Creates the marker and line for a march once. Its world length worldLength is the distance between
	/// the start and destination tiles, scaled by tile width and height. Example: a 3 by 4 tile
	/// move on 1 by 1 tiles gives 5.
	/// </summary>
	private void AddObj(MarchVO mvo)
	{
		if (MoveObjDic.ContainsKey(mvo.marchId))
		{
			return;
		}
		Vector2 fromCoor = GameMain.instance().getCurCityCoor(mvo.fromCityId);
		// Id -1 is the siege record from GetAllianceWarSiege, which has no source city.
		if (mvo.marchId == -1)
		{
			fromCoor = new Vector2(mvo.fromXCoord, mvo.fromYCoord);
		}
		Vector2 toCoor = new Vector2(mvo.toXCoord, mvo.toYCoord);
		float worldLength = Mathf.Sqrt(Mathf.Pow(tileWorldHeight * ((float)mvo.toYCoord - fromCoor.y), 2f) + Mathf.Pow(tileWorldWidth * ((float)mvo.toXCoord - fromCoor.x), 2f));
		// Hashtable.Add throws on a duplicate key; the ContainsKey check above keeps this from
		// running twice for an id.
		MarchIdsToCity.Add(mvo.marchId, mvo.fromCityId);
		GameObject gameObject = null;
		gameObject = ((!m_b3d) ? (UnityEngine.Object.Instantiate(troopObjPrefab) as GameObject) : (UnityEngine.Object.Instantiate(troopObj3D) as GameObject));
		MapMoveAnim moveAnim = gameObject.GetComponent<MapMoveAnim>();
		moveAnim.InitObj();
		moveAnim.SetMarchType(mvo.marchType);
		string knightName = mvo.knightName;
		// Knight numbers above 1000 are reduced modulo 1000. Example: "1005" becomes "5".
		if (global::fortress.Global.INT32(knightName) > 1000)
		{
			knightName = RuntimeServices.op_Addition((object)(global::fortress.Global.INT32(knightName) % 1000), string.Empty);
		}
		// The texture normally depends on the source city's order; numbers above newKnight use
		// order 0 instead. Example: "20" takes order 0.
		string generalTextureName = GeneralHelper.getGeneralTextureName(knightName, GameMain.instance().getCityOrderWithCityId(mvo.fromCityId));
		if (global::fortress.Global.INT32(knightName) > newKnight)
		{
			generalTextureName = GeneralHelper.getGeneralTextureName(knightName, 0);
		}
		// The march type overrides win over any knight texture chosen above.
		if (mvo.marchType == (int)March.MarchType.Transport)
		{
			generalTextureName = "gi_trans";
		}
		else if (mvo.marchType == (int)March.MarchType.Reassign)
		{
			generalTextureName = "gi_reassign";
		}
		else if (mvo.marchType == 14)
		{
			generalTextureName = "gi_smallCar";
		}
		else if (mvo.marchType == 13)
		{
			generalTextureName = "gi_bigCar";
		}
		moveAnim.CreateAnimation(generalTextureName);
		moveAnim.SetStartPos(fromCoor.x, fromCoor.y);
		moveAnim.SetToCoor((int)toCoor.x, (int)toCoor.y);
		moveAnim.setTileWH(tileWorldWidth, tileWorldHeight);
		if (m_b3d)
		{
			moveAnim.InitMoveLine(worldLength);
		}
		MoveObjDic.Add(mvo.marchId, moveAnim);
		GameObject lineObject = null;
		MapMoveLineCurve lineCurve = null;
		if (m_b3d)
		{
			lineObject = UnityEngine.Object.Instantiate(m_marchLine3D) as GameObject;
			// The 3D curve is built in local space along x from 0 to worldLength, with its two
			// inner points one unit in from each end and lifted to height 4; it is then moved to
			// the start tile's world point.
			Vector3 lineFrom = new Vector3(0f, 0.1f, 0f);
			Vector3 lineTo = new Vector3(worldLength, 0.1f, 0f);
			Vector3 lineCtrl1 = new Vector3(1f, 4f, 0f);
			Vector3 lineCtrl2 = new Vector3(worldLength - 1f, 4f, 0f);
			lineCurve = lineObject.GetComponent<MapMoveLineCurve>();
			Debug.Log("MapMoveAnimMgr.AddObj + " + mvo.marchType + "|" + mvo.marchId);
			lineCurve.InitMarchLine(lineFrom, lineTo, lineCtrl1, lineCtrl2, worldLength, mvo.marchId, mvo.marchType);
			Vector3 newVec = new Vector3(tileWorldWidth * fromCoor.x, 0f, (0f - tileWorldHeight) * fromCoor.y);
			lineCurve.SetLinePos(newVec);
			lineCurve.SetStartPos(fromCoor.x, fromCoor.y);
			lineCurve.SetSpeed((int)mvo.needed);
			lineCurve.SetToCoor((int)toCoor.x, (int)toCoor.y);
			lineCurve.setTileWH(tileWorldWidth, tileWorldHeight);
			lineObjDic.Add(mvo.marchId, lineCurve);
		}
		else
		{
			lineObject = UnityEngine.Object.Instantiate(lineObjPrefab) as GameObject;
			MapMoveLineAnim lineAnim = lineObject.GetComponent<MapMoveLineAnim>();
			lineAnim.setMarchid(mvo.marchId);
			lineAnim.setAttackFlag(mvo.marchType == (int)March.MarchType.Attack);
			// The 2D line is centred on the tile midpoint with the same origin and minus-one shift
			// as markers, and scaled to 50 units per world unit of length.
			lineObject.transform.position = new Vector3(xOrg + tileWorldWidth * ((float)(fromCoor.x + toCoor.x) / 2f - 1f), 3.02f, yOrg - tileWorldHeight * ((float)(fromCoor.y + toCoor.y) / 2f - 1f));
			lineObject.transform.localScale = new Vector3(50f * worldLength, 1f, 15f);
			lineObj2DDic.Add(mvo.marchId, lineAnim);
		}
		Vector2 direction = new Vector2(toCoor.x - fromCoor.x, toCoor.y - fromCoor.y);
		direction.Normalize();
		if (!m_b3d)
		{
			// The 2D line is nudged 0.2 of a tile along the normalised direction, with y negated
			// because map y grows toward negative z.
			lineObject.transform.Translate(direction.x * tileWorldWidth * 0.2f, 0f, (0f - direction.y) * tileWorldHeight * 0.2f);
		}
		// Yaw is atan2 of the scaled y and x differences, times 57.29578 to convert radians to
		// degrees. Example: from (0,0) to (3,4) on 1 by 1 tiles gives about 53.13. The two y
		// branches give the same signed angle, since -atan2(a,b) equals atan2(-a,b). Rolls: 2D
		// lines pointing toward larger x get 180 and the rest 0; the 3D vectors always use 0.
		if ((float)mvo.toXCoord > fromCoor.x)
		{
			int rollAngle = 0;
			if (!m_b3d)
			{
				rollAngle = 180;
				lineObject.transform.localRotation = Quaternion.identity;
			}
			if ((float)mvo.toYCoord > fromCoor.y)
			{
				if (m_b3d)
				{
					Vector3 angles = new Vector3(0f, Mathf.Atan2(tileWorldHeight * ((float)mvo.toYCoord - fromCoor.y), tileWorldWidth * ((float)mvo.toXCoord - fromCoor.x)) * 57.29578f, rollAngle);
					lineCurve.RotateLine(angles);
				}
				else
				{
					lineObject.transform.Rotate(0f, Mathf.Atan2(tileWorldHeight * ((float)mvo.toYCoord - fromCoor.y), tileWorldWidth * ((float)mvo.toXCoord - fromCoor.x)) * 57.29578f, rollAngle);
				}
			}
			else if (m_b3d)
			{
				Vector3 angles2 = new Vector3(0f, 0f - Mathf.Atan2(tileWorldHeight * (fromCoor.y - (float)mvo.toYCoord), tileWorldWidth * ((float)mvo.toXCoord - fromCoor.x)) * 57.29578f, rollAngle);
				lineCurve.RotateLine(angles2);
			}
			else
			{
				lineObject.transform.Rotate(0f, 0f - Mathf.Atan2(tileWorldHeight * (fromCoor.y - (float)mvo.toYCoord), tileWorldWidth * ((float)mvo.toXCoord - fromCoor.x)) * 57.29578f, rollAngle);
			}
		}
		else
		{
			int rollAngle = 0;
			if (m_b3d)
			{
				rollAngle = 180;
			}
			if (!m_b3d)
			{
				lineObject.transform.localRotation = Quaternion.identity;
			}
			if ((float)mvo.toYCoord > fromCoor.y)
			{
				if (m_b3d)
				{
					Vector3 angles3 = new Vector3(0f, Mathf.Atan2(tileWorldHeight * ((float)mvo.toYCoord - fromCoor.y), tileWorldWidth * ((float)mvo.toXCoord - fromCoor.x)) * 57.29578f, 0f);
					lineCurve.RotateLine(angles3);
				}
				else
				{
					// Lines pointing toward smaller x get an extra 180 degrees of yaw in 2D.
					lineObject.transform.Rotate(0f, 180f + Mathf.Atan2(tileWorldHeight * ((float)mvo.toYCoord - fromCoor.y), tileWorldWidth * ((float)mvo.toXCoord - fromCoor.x)) * 57.29578f, rollAngle);
				}
			}
			else if (m_b3d)
			{
				Vector3 angles4 = new Vector3(0f, 0f - Mathf.Atan2(tileWorldHeight * (fromCoor.y - (float)mvo.toYCoord), tileWorldWidth * ((float)mvo.toXCoord - fromCoor.x)) * 57.29578f, 0f);
				lineCurve.RotateLine(angles4);
			}
			else
			{
				lineObject.transform.Rotate(0f, 180f - Mathf.Atan2(tileWorldHeight * (fromCoor.y - (float)mvo.toYCoord), tileWorldWidth * ((float)mvo.toXCoord - fromCoor.x)) * 57.29578f, rollAngle);
			}
		}
		Vector2 textureScale = new Vector2(0f, 0f);
		if (!m_b3d)
		{
			Vector3 localScale = lineObject.transform.localScale;
			// The 2D repeat is passed through Global.INT32 here, whereas UpdateLinePos uses
			// Global.FLOAT.
			textureScale = new Vector2(global::fortress.Global.INT32(localScale.x / 23f), 1f);
			lineObject.renderer.material.SetTextureScale("_MainTex", textureScale);
		}
	}

	/// <summary>
	/// Destroys a march's marker, line and fight effect and forgets its id. The line entry for the
	/// current mode is looked up directly, so the id must have been created by AddObj; the line's
	/// GameObject is destroyed only inside the marker branch.
	/// </summary>
	private void delObj(int marchId)
	{
		GameObject gameObject = null;
		if (m_b3d)
		{
			gameObject = lineObjDic[marchId].gameObject;
			lineObjDic.Remove(marchId);
		}
		else
		{
			gameObject = lineObj2DDic[marchId].gameObject;
			lineObj2DDic.Remove(marchId);
		}
		if (MoveObjDic.ContainsKey(marchId))
		{
			GameObject markerObject = MoveObjDic[marchId].gameObject;
			MarchIdsToCity.Remove(marchId);
			UnityEngine.Object.Destroy(markerObject);
			UnityEngine.Object.Destroy(gameObject);
			MoveObjDic.Remove(marchId);
		}
		if (m_showFightArray.Contains(marchId))
		{
			UnityEngine.Object.Destroy(m_showFightArray[marchId] as GameObject);
			m_showFightArray.Remove(marchId);
		}
	}

	/// <summary>
	/// Destroys every march object; keys are copied first because delObj changes MoveObjDic.
	/// </summary>
	public virtual void RemoveAll()
	{
		MapMoveAnimMgr mapMoveAnimMgr = this;
		List<int> list = new List<int>(MoveObjDic.Keys);
		IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(list);
		while (enumerator.MoveNext())
		{
			int marchId = RuntimeServices.UnboxInt32(enumerator.Current);
			mapMoveAnimMgr.delObj(marchId);
			UnityRuntimeServices.Update(enumerator, marchId);
		}
	}

	/// <summary>
	/// Hides every marker and line. It walks the live key collection because deactiveObj changes
	/// m_showFightArray, not MoveObjDic.
	/// </summary>
	public virtual void DeactiveAll()
	{
		MapMoveAnimMgr mapMoveAnimMgr = this;
		IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(MoveObjDic.Keys);
		while (enumerator.MoveNext())
		{
			int marchId = RuntimeServices.UnboxInt32(enumerator.Current);
			mapMoveAnimMgr.deactiveObj(marchId);
			UnityRuntimeServices.Update(enumerator, marchId);
		}
	}

	/// <summary>
	/// Shows every marker and line again; fight effects destroyed while hidden come back only when
	/// Update meets status 5 on the 3D map.
	/// </summary>
	public virtual void ActiveAll()
	{
		MapMoveAnimMgr mapMoveAnimMgr = this;
		IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(MoveObjDic.Keys);
		while (enumerator.MoveNext())
		{
			int marchId = RuntimeServices.UnboxInt32(enumerator.Current);
			mapMoveAnimMgr.ActiveObj(marchId);
			UnityRuntimeServices.Update(enumerator, marchId);
		}
	}

	private void ActiveObj(int marchId)
	{
		MapMoveAnim mapMoveAnim = MoveObjDic[marchId];
		mapMoveAnim.EnableRender(true);
		if (m_b3d)
		{
			MapMoveLineCurve mapMoveLineCurve = lineObjDic[marchId];
			mapMoveLineCurve.DeActiveObj(true);
		}
		else
		{
			MapMoveLineAnim mapMoveLineAnim = lineObj2DDic[marchId];
			mapMoveLineAnim.isactive = true;
		}
	}

	/// <summary>
	/// Hides the objects but keeps them in the dictionaries, and destroys any fight effect, which
	/// cannot be hidden.
	/// </summary>
	private void deactiveObj(int marchId)
	{
		MapMoveAnim mapMoveAnim = MoveObjDic[marchId];
		mapMoveAnim.EnableRender(false);
		if (m_b3d)
		{
			MapMoveLineCurve mapMoveLineCurve = lineObjDic[marchId];
			mapMoveLineCurve.DeActiveObj(false);
		}
		else
		{
			MapMoveLineAnim mapMoveLineAnim = lineObj2DDic[marchId];
			mapMoveLineAnim.isactive = false;
		}
		if (m_showFightArray.Contains(marchId))
		{
			UnityEngine.Object.Destroy(m_showFightArray[marchId] as GameObject);
			m_showFightArray.Remove(marchId);
		}
	}

	/// <summary>
	/// Registered by instance() on creation; when called it clears the static singleton so a
	/// restarted game builds a new manager.
	/// </summary>
	private sealed class RestartCallable : ICallable
	{
		public object Call(object[] args)
		{
			singleton = null;
			return null;
		}
	}
}
