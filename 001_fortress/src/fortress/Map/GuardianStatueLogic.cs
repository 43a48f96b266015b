using UnityEngine;

namespace fortress.Map
{
    /// <summary>
    /// Keeps the guardian statue (slot 99 of the city, which opens the god buffs) in step with the
    /// current city's god buffs: its star shows while one of them waits for its level-up.
    /// </summary>
    public class GuardianStatueLogic : SingletonMonoBehaviour<GuardianStatueLogic>
    {
        public const int STATUE_SLOT = 99;

        private bool hasBuffLevelUp;

        /// <summary>
        /// A god buff of the current city waits for its level-up.
        /// </summary>
        public bool HasBuffLevelUp {
            get { return hasBuffLevelUp; }
        }

        public void UpdateBuildingState()
        {
            hasBuffLevelUp = false;
            UnityScript.Lang.Array buffs = GodBuffData.getInstance().getBufferList(GameMain.instance().getCurCityId());
            for (int i = 0; i < buffs.length; i++) {
                CityBufferStr buff = buffs[i] as CityBufferStr;
                if (buff != null && buff.bBufferd) {
                    hasBuffLevelUp = true;
                    break;
                }
            }
            IBuildingController buildingController = SingletonCS<LevelControllerManager>.Instance.GetLevelController(GameMainCS.CITY_SCENCE_LEVEL) as IBuildingController;
            if (buildingController != null) {
                buildingController.SetStarEffect(STATUE_SLOT, hasBuffLevelUp);
            }
        }

        /// <summary>
        /// The statue has no event of its own (the callers pass none): the seed update only brings
        /// its state up to date.
        /// </summary>
        public void UpdateEventSeed(HashObject eventSeed)
        {
            UpdateBuildingState();
        }
    }
}
