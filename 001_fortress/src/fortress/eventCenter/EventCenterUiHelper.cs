/*
 * Derives display state for an event from EventCenterData and the current unix time from
 * GameMainCS. GetEventCenterStage and GetEventCenterRewardStage map the time windows and prize
 * status to stages, and the other checks build on them. GetTextColor turns the stage into a
 * palette key and reads the color from a palette prefab loaded once and shared by all calls.
 */
using UnityEngine;


using SELSAREN.DataTable;

namespace fortress.eventCenter
{
    public class EventCenterUiHelper
    {
        /// <summary>
        /// 检查当前活动是否可追回奖励
        /// </summary>
        public static bool CanEventClaimReward(EventCenterData eventCenterData)
        {
            // Claimable only inside the reward window with prize PRIZE; null gives false.
            if (eventCenterData != null &&
                   GetEventCenterStage(eventCenterData) == EventCenterStage.EVENT_STAGE_REWARDING &&
                   eventCenterData.prize == PrizeStatus.PRIZE)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 界面是否应该显示最右至时间条
        /// </summary>
        public static bool EventShowTimeBar(EventCenterData eventCenterData)
        {
            if (eventCenterData != null)
            {
                EventCenterStage stage = GetEventCenterStage(eventCenterData);
                // Preparing and started events always show the bar, rewarding ones only when a
                // prize can be claimed, finished and unknown ones never.
                switch (stage)
                {
                    case EventCenterStage.EVENT_STAGE_PREPARING:
                    case EventCenterStage.EVENT_STAGE_STARTED:
                        return true;

                    case EventCenterStage.EVENT_STAGE_REWARDING:
                        return CanEventClaimReward(eventCenterData);

                    default:
                        break;
                }
            }

            return false;
        }

        /// <summary>
        /// 活动是否展示不满足条件
        /// </summary>
        public static bool EventShowCriteria(EventCenterData eventCenterData)
        {
            // True only for an ineligible event whose criteria were merged, even if that list is
            // empty.
            if (eventCenterData != null && (!eventCenterData.eligible) && eventCenterData.criteriaData != null)
            {
                return true;
            }

            return false;
        }

        public static EventCenterStage GetEventCenterStage(EventCenterData eventCenterData)
        {
            if (eventCenterData != null)
            {
                long currentTime = GameMainCS.unixtime();
                // Boundaries fall into the later stage: with startTime 100, endTime 200 and
                // rewardEndTime 300, time 200 is REWARDING and 300 is FINISHED.
                if (currentTime < eventCenterData.startTime)
                {
                    return EventCenterStage.EVENT_STAGE_PREPARING;
                }
                else if (currentTime < eventCenterData.endTime)
                {
                    return EventCenterStage.EVENT_STAGE_STARTED;
                }
                else if (currentTime < eventCenterData.rewardEndTime)
                {
                    return EventCenterStage.EVENT_STAGE_REWARDING;
                }
                else
                {
                    return EventCenterStage.EVENT_STAGE_FINISHED;
                }
            }

            return EventCenterStage.EVENT_STAGE_UNKNOWN;
        }

        public static EventRewardStage GetEventCenterRewardStage(EventCenterData eventCenterData)
        {
            if (eventCenterData != null)
            {
                long currentTime = GameMainCS.unixtime();
                // Before endTime, from rewardEndTime on, and for any unlisted prize status the
                // result is REWARD_INAVAILABLE.
                if (currentTime < eventCenterData.endTime)
                {
                    return EventRewardStage.REWARD_INAVAILABLE;
                }
                else if (currentTime < eventCenterData.rewardEndTime)
                {
                    switch (eventCenterData.prize)
                    {
                        case PrizeStatus.NOPRIZE:
                            // With no prize, rewardProcessed separates a settled empty result from
                            // one still being calculated.
                            return eventCenterData.rewardProcessed ? EventRewardStage.REWARD_NOREWARD : EventRewardStage.REWARD_CALCULATING;

                        case PrizeStatus.HAVEGOTPRIZE:
                            return EventRewardStage.REWARD_CLAIMED;

                        case PrizeStatus.PRIZE:
                            return EventRewardStage.REWARD_AVAILABLE;

                        default:
                            break;
                    }
                }
            }

            return EventRewardStage.REWARD_INAVAILABLE;
        }

        public static Color GetTextColor(EventCenterData eventCenterData)
        {
            // Loads and instantiates the palette prefab on first use; if the load fails it is
            // retried on the next call and white is returned meanwhile.
            if (eventColorPalette == null)
            {
                GameObject palettePrefab = Resources.Load(eventColorPalettePath) as GameObject;
                if (palettePrefab != null)
                {
                    GameObject paletteObj = UnityEngine.Object.Instantiate(palettePrefab) as GameObject;
                    eventColorPalette = paletteObj.GetComponent<ColorPalette>();
                }
            }

            if (eventCenterData != null && eventColorPalette != null) {
                // Built from enum names, e.g. a series event in its reward window with prize PRIZE
                // gives "SERIES_EVENT_STAGE_REWARDING_REWARD_AVAILABLE".
                string key = eventCenterData.eventType == EventCenterType.EVENT_SERIES ? "SERIES_" : string.Empty;
                EventCenterStage stage = GetEventCenterStage(eventCenterData);
                key += stage.ToString();

                // Ineligibility changes the key only in the started stage.
                if (stage == EventCenterStage.EVENT_STAGE_STARTED && !eventCenterData.eligible) {
                    key += "_INELIGIBLE";
                } else if (stage == EventCenterStage.EVENT_STAGE_REWARDING) {
                    key += ("_" + GetEventCenterRewardStage(eventCenterData).ToString());
                }

                return eventColorPalette[key];
            }

            return Color.white;
        }
        private static string eventColorPalettePath = @"Prefabs/Menu/EventCenter/EventColorPalette";
        /// <summary>
        /// Static, so the instantiated palette object is kept and shared by all later calls.
        /// </summary>
        private static ColorPalette eventColorPalette;
    }
}
