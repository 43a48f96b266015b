/*
 * Holds one event-center event as read from a server HashObject. ReloadFromHashObject fills the
 * common fields and then, once eventType is known, the type-specific part, building SeriesData for
 * series events. MergeFromDetailHashObject adds detail data on top: SpendNGetData for
 * spend-and-get events and a criteria list for every type.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using SELSAREN.DataTable;

namespace fortress.eventCenter
{    
	[Serializable]
	public class EventCenterData
	{
        public int eventId;
        public int priority;
        public string name;
        public string image;
        public string scoreName;
        public string desc1;
        public string desc2;
        public int troopKillLevel;
        public bool eligible;
        public bool crossWorldIneligible; // 该活动是全服活动，用户不符合当前的条件
        public bool rewardProcessed;
		/// <summary>
		/// These three times are compared in EventCenterUiHelper against GameMainCS.unixtime() to
		/// pick the event and reward stage.
		/// </summary>
		public long startTime;
		public long endTime;
        public long rewardEndTime;
        public EventCenterType eventType;
        public RewardType rewardType;
        public PrizeStatus prize;
        public bool isCrossWorld;
		public SeriesEventData seriesEventData;
        public SpendNGetData spendNGet; //花费多少判断N选多少
        public SeriesData seriesData;   // 组合活动子活动信息
        public IList<EventCriterionData> criteriaData;  // 活动各个条件完成度

        /// <summary>
        /// 组合活动中当前子活动下标,从1开始
        /// </summary>
        public int seriesIndex;

#region ctor

        public EventCenterData(){}

        public EventCenterData( HashObject obj )
        {
            this.ReloadFromHashObject(obj);
        }

#endregion

        public void ReloadFromHashObject(HashObject obj)
        {
            // A null object leaves every field unchanged.
            if (obj != null) {
                eventId = Global.INT32(obj["eventId"]);
                name = Global.GetString(obj["name"]);
                priority = Global.INT32(obj["priority"]);
                image = Global.GetString(obj["image"]);
                scoreName = Global.GetString(obj["scoreName"]);
                // eligible is the inverse of the "ineligible" value, and rewardProcessed is true
                // only when status is the string "2".
                eligible = !Global.ToBool(obj["ineligible"]);
                rewardProcessed = Global.GetString(obj["status"]) == "2";

                desc1 = Global.GetString(obj["desc1"]);
                desc2 = Global.GetString(obj["desc2"]);
                troopKillLevel = Global.INT32(obj["troopKillLevel"]);
                startTime = Global.INT64(obj["startTime"]);
                endTime = Global.INT64(obj["endTime"]);
                rewardEndTime = Global.INT64(obj["rewardEndTime"]);
                rewardType = (RewardType)Global.INT32(obj["rewardType"]);
                prize = (PrizeStatus)Global.INT32(obj["prize"]);
                eventType = (EventCenterType)Global.INT32(obj["eventType"]);
				seriesEventData.seriesId = Global.INT32(obj["seriesId"]);
                // These two flags are overwritten only when their key is present, so a reload
                // otherwise keeps their previous values.
                if (obj["isCrossWorld"] != null)
                {
                    isCrossWorld = Global.ToBool(obj["isCrossWorld"]);
                }
                if (obj["crossWorldIneligible"] != null)
                {
                    crossWorldIneligible = Global.ToBool(obj["crossWorldIneligible"]);
                }

                // Must follow the eventType read above, since it switches on it.
                ReloadFromHashObjectByType(obj);
            }

        }

        private void ReloadFromHashObjectByType(HashObject obj)
        {
            // Only series events build seriesData; for other types any earlier value stays.
            switch(this.eventType)
            {
                case EventCenterType.EVENT_SERIES:
                    seriesData = new SeriesData(obj);
                    break;
            }
        }

        public void MergeFromDetailHashObject(HashObject obj)
        {
            switch(eventType)
            {
                case EventCenterType.EVENT_SPEND_N_GET: 
                    MergeFromSpendNGet(obj);
                    break;

                default: 
                    break;
            }
            MergeCriteria(obj);
        }

        public void MergeFromSpendNGet(HashObject obj)
        {
            // Replaced with a fresh object on every merge rather than updated.
            this.spendNGet = new SpendNGetData();
            this.spendNGet.ReloadFromHashObject(obj);
        }

        public void MergeCriteria(HashObject obj)
        {
            // Without a "criteria" key criteriaData keeps its earlier value; otherwise it is
            // replaced by a new list, dropping entries whose type is 0 or below.
            if (obj["criteria"] != null) {
                List<EventCriterionData> criteriaList = new List<EventCriterionData>();
                
                foreach(HashObject jsonObj in Global.GetObjectValues(obj["criteria"])) {
                    int criterion = Global.INT32(jsonObj["type"]);
                    if(criterion > 0) {
                        EventCriterionData criterionData = new EventCriterionData();
                        criterionData.type = criterion;
                        criterionData.minVal = Global.INT64(jsonObj["valueMin"]);
                        criterionData.maxVal = Global.INT64(jsonObj["valueMax"]);
                        criterionData.currentVal = Global.INT64(jsonObj["valueCurrent"]);
                        criteriaList.Add(criterionData);
                    }
                }
                criteriaData = criteriaList;

            }
        }
	}
}
