/*
 * Base game-main behaviour that holds a static instance, the stored game time and the scene level
 * numbers. It finds the city and world controllers through LevelControllerManager by level number.
 * It picks background music from the level config for a city order and level. When the city level
 * is loaded in field view, curSceneLevel reports the field level, so music is chosen from the
 * field config.
 */
using UnityEngine;

namespace fortress
{

public class GameMainCS : MonoBehaviour {
    /// <summary>
    /// Level numbers passed to LevelControllerManager; level 4 is also reported by curSceneLevel
    /// while city level 3 shows the field view.
    /// </summary>
    public static int CITY_SCENCE_LEVEL = 3;
    public static int FIELD_SCENCE_LEVEL = 4;
    public static int WORLD_SCENCE_LEVEL = 5;
    protected ViewState viewState;
    /// <summary>
    /// unixtime returns this stored value rather than reading the clock.
    /// </summary>
    protected static long gameTime;

    public ViewState GetViewState(){
        return viewState;
    }

    private static GameMainCS gameMainInstance;
    public static GameMainCS GameMainInstance {
        get {
            return gameMainInstance;
        }
        set {
            gameMainInstance = value;
        }
    }

    protected int curCityOrder;
    public int CurCityOrder {
        get {
            return curCityOrder;
        }
    }

    public Map.IBuildingController buildingController {
        get;
        protected set;
    }

    public static long unixtime() { return gameTime; }

    public static long unixTimeFromSystem() {
        // Whole seconds since 1970-01-01 UTC; the cast truncates, so 90.9 s becomes 90.
        return (long)(System.DateTime.UtcNow - new System.DateTime(1970, 1, 1, 0, 0, 0)).TotalSeconds;
    }

    public Map.IBuildingController GetBuildingController() {
        // Null when the level-3 controller does not implement IBuildingController.
        return SingletonCS<Map.LevelControllerManager>.Instance.GetLevelController(GameMainCS.CITY_SCENCE_LEVEL) as Map.IBuildingController;
    }

    public Map.IWorldController GetWorldController() {
        return SingletonCS<Map.LevelControllerManager>.Instance.GetLevelController(GameMainCS.WORLD_SCENCE_LEVEL) as Map.IWorldController;
    }

    protected void PlaySceneMusic(int level) {
        PlaySceneMusic(curCityOrder, level);
    }

    protected void PlaySceneMusic(int cityOrder, int level) {
        Map.LevelConfig levelConfig = SingletonCS<Map.LevelControllerManager>.Instance.GetLevelConfig(level, cityOrder);
        // With no config for this level and city order, the current music keeps playing.
        if (levelConfig != null) {
            if (string.IsNullOrEmpty(levelConfig.BgmOtaBundleName)) {
                // City order 99 differs only in the third argument passed to PlayMusic.
                if (cityOrder == 99) {
                    SoundMgr.instance().PlayMusic(levelConfig.BgmFileName, true, false);   
                } else {
                    SoundMgr.instance().PlayMusic(levelConfig.BgmFileName, true, true);
                }
            } else {
                // A non-empty bundle name makes the track load from that OTA bundle instead.
                SoundMgr.instance().PlayOTAMusic(levelConfig.BgmOtaBundleName, levelConfig.BgmFileName, true);
            }
        }
    }

    public int curSceneLevel {
        get {
            int curLevel = SingletonCS<Map.LevelControllerManager>.Instance.currentLevel;
            Map.IBuildingController curBuildingController = SingletonCS<Map.LevelControllerManager>.Instance.currentLevelController as Map.IBuildingController;
            // All three conditions must hold: city level loaded, a building controller current,
            // and field view state.
            if (curLevel == CITY_SCENCE_LEVEL && curBuildingController != null && GetViewState() == ViewState.FIELD_STATE) {
                curLevel = FIELD_SCENCE_LEVEL;
            }
            return curLevel;
        }
    }

    public void PlaySceneMusic() {
        // Uses curSceneLevel so that field view inside the city picks the level-4 config.
        PlaySceneMusic(curCityOrder, curSceneLevel);
    }
    /**
     * 不同平台的 重启游戏方法不一样，但是这个写在GameMainCS里 限制不是很严格， 就统一定义好，子类实现就可以了。
     **/
    public virtual void CallJsRestartGame() { } 

}
}
