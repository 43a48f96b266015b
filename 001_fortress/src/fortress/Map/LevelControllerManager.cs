/*
 * A singleton maps level numbers to ILevelController instances, loads level scenes additively on
 * demand and switches which controller is in front. Init must run first: it resets the current
 * level and city to -1, subscribes to LevelController's static load event and reads the city
 * config JSON from Resources. LoadLevel finds the LevelConfig for a level and city, drops the city
 * controller when the new city needs a different config, and then either starts loading the scene
 * or switches to the existing controller. Scene loading first downloads an OTA bundle when the
 * config names one. A loaded scene reports back through OnLevelLoaded, which registers its
 * controller. On restart every building controller is hidden and released and all handlers are
 * cleared.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using fortress.Views.Common;
using JsonFx.Json;

namespace fortress.Map{
	// 关卡控制器总管
    public class LevelControllerManager : SingletonCS<LevelControllerManager>
    {
        // 关卡配置文件路径
        private const string CONFIG_PATH = "Data/cityConfig";
		
        // 默认野外场景的背景音乐
        private const string DEFAULT_FIELD_BGM = "KoCM_Field_Loop";
        
        // 默认大地图的背景音乐
        private const string DEFAULT_MAP_BGM = "KoCM_Map_Loop";
		
        // 普通城市关卡配置
        private static LevelConfig normalCityConfig = new LevelConfig(){
            sceneId = GameMainCS.CITY_SCENCE_LEVEL,
            BgmFileName = DEFAULT_FIELD_BGM
        };
        
        // 普通世界关卡配置
        private static LevelConfig normalWorldConfig = new LevelConfig(){
            sceneId = GameMainCS.WORLD_SCENCE_LEVEL,
            BgmFileName = DEFAULT_MAP_BGM
        };
        
		// lake town 专用的配置
        private static LevelConfig laketownConfig = new LevelConfig(){
            sceneId = 4,
            resourceOtaBundleName = LakeTownConstant.AB_NAME,
            BgmFileName = "Hobbit_LakeTownMIX_Loop",
            BgmOtaBundleName = LakeTownConstant.AB_NAME
        };

        // 全局配置
        private CityMapConfig cityMapConfig;
        
        // 关卡编号-控制器 映射表
        private IDictionary<int, ILevelController> controllerMap = new Dictionary<int, ILevelController>();
        
		// Lake Town OTA专用的重下载开关
        private bool mReDownloadLevOTA = false;
        
        // 关卡载入事件处理器 
        public event System.Action<int, ILevelController> onLevelLoaded;

        // 关卡切换事件处理器
        public event System.Action<int> onLevelSwitched;
        
		// OTA下载中事件处理器
        // double: 载入进度
        // LevelConfig: 载入关卡对应的配置
        public event System.Action<double, LevelConfig> onOTALoading;
        
        // 当前载入的关卡编号
        public int currentLevel {
            get;
            private set;
        }
        
        // 当前载入的城市配置编号
        public int currentCityIndex{
            get;
            private set;
        }
        
        // 当前关卡控制器
        public ILevelController currentLevelController {
            get{
                // Stays null until a controller for currentLevel is registered, for example right
                // after Init when currentLevel is -1.
                return GetLevelController(currentLevel);
            }
        }
        
        // 注册关卡控制器
        private void RegisterController(int level, ILevelController controller){
            if (controller != null) {
                // Null controllers are ignored, and registering a level again replaces the
                // previous entry without releasing it.
                controllerMap[level] = controller;
            }
        }
        
        // 取消注册关卡控制器
        private void UnregisterController(int level){
            ILevelController existentController;
            controllerMap.TryGetValue(level, out existentController);
            if (existentController != null) {
                controllerMap.Remove(level);
                // Only IBuildingController entries get ReleaseAll; other controllers are just
                // dropped from the map.
                IBuildingController destoryableController = existentController as IBuildingController;
                if(destoryableController != null){
                    destoryableController.ReleaseAll();
                }
            }
        }
		
		// 获取指定level的Controller,如果不存在,返回null
        public ILevelController GetLevelController(int level){
            ILevelController controller = null;
            controllerMap.TryGetValue (level, out controller);
            return controller;
        }
		
        // 载入指定level的controller,打开界面调用这个
        // 如果是新的配置,返回 true
        // 如果相同配置,原样返回,什么也不变,返回false
        public bool LoadLevel(int level, int cityIndex){
            // After Init both values are -1, so the first call with real values always goes on.
            if (level == currentLevel && cityIndex == currentCityIndex) {
                return false;
            }

            LevelConfig levelConfig = GetLevelConfig(level, cityIndex);

            if (levelConfig == null) {
                // Thrown before any state changes, so currentCityIndex keeps its old value.
                throw new MissingConfigException(level, cityIndex);
            }

            // Only the city and world levels are candidates, and ShouldRemoveExistController
            // always keeps the world level, so only the city controller can be discarded here.
            int[] disposableLevels = {
                GameMainCS.CITY_SCENCE_LEVEL, 
                GameMainCS.WORLD_SCENCE_LEVEL
            };
            foreach (int tmplevel in disposableLevels) {
                if (ShouldRemoveExistController(tmplevel, cityIndex)) {
                    UnregisterController(tmplevel);
                }
            }
            
            // Updated only after the removal check, because that check compares against the
            // previous city index.
            currentCityIndex = cityIndex;
            ILevelController levelController = GetLevelController (level);
            if (levelController == null) {
                // Returns true without switching; the controller is registered only when the new
                // scene reports back, and callers learn of that through onLevelLoaded.
                LoadLevelControllerAsync(GetLevelConfig(level, cityIndex));
                return true;
            }
            else {
                SwitchToLevel(level);
                return false;
            }
        }

        // 是否应该销毁现有的LevelController
        private bool ShouldRemoveExistController(int level, int cityIndex){
            // The world controller is never discarded on a city change.
            if (level == GameMainCS.WORLD_SCENCE_LEVEL){
                return false;
            }
            
            LevelConfig orig = GetLevelConfig (level, currentCityIndex);
            LevelConfig target = GetLevelConfig (level, cityIndex);
            
            // A missing config on either side keeps the existing controller.
            if (orig == null || target == null){
                return false;
            }

            // Either the same object or equal fields count as the same; two cities whose city
            // configs share scene, bundle and BGM keep one controller.
            if (orig.Equals(target) || SameLevelConfig(orig, target)){
                return false;
            }

            return true;
		}

        // 比较两个关卡配置的内容是否相同
        private static bool SameLevelConfig(LevelConfig a, LevelConfig b){
            // String == compares contents, so configs deserialized separately still match.
            return a.sceneId == b.sceneId
                && a.resourceOtaBundleName == b.resourceOtaBundleName
                && a.BgmFileName == b.BgmFileName
                && a.BgmOtaBundleName == b.BgmOtaBundleName;
        }
		
		// 异步载入相应场景
        private void LoadLevelControllerAsync(LevelConfig config){
            // A null or empty bundle name loads the scene at once; otherwise the coroutine loads
            // the scene after the bundle is available.
            if(string.IsNullOrEmpty(config.resourceOtaBundleName)){
                LoadLevelAddictive(config);
            }else{
                CoHelper.Instance.StartCo(Co_LoadAssetBundle(config, LoadLevelAddictive));
            }
        }
		
		// 载入相应场景
        private void LoadLevelAddictive(LevelConfig config){
            int sceneId = config.sceneId;
            // For the world scene with a client map setting other than 1, the next scene index is
            // loaded; for example, world scene N becomes N+1.
            if (sceneId == GameMainCS.WORLD_SCENCE_LEVEL && Data.GetClientMapSetting() != 1) {
                ++sceneId;
            }
            
            // An additive load keeps scenes already loaded, so their controllers stay registered.
            Application.LoadLevelAdditive (sceneId);
        }
        
        // 当关卡载入时通知Manager
        internal void OnLevelLoaded(int level, ILevelController controller){
            // Registration comes before listeners run, so GetLevelController(level) already
            // returns the controller inside a handler.
            RegisterController (level, controller);
            if (onLevelLoaded != null) {
                onLevelLoaded (level, controller);
            }
        }
		
		// 切换到相应关卡
        // level必须有相应ILevelController存在、注册过
        public void SwitchToLevel(int level){
            ILevelController controller = GetLevelController (level);
            // Without a registered controller currentLevel is unchanged, yet onLevelSwitched still
            // fires.
            if (controller != null) {
                if(currentLevelController != null){
                    // The previous controller goes back before currentLevel changes; when level
                    // equals the current one, the same controller gets ToBack and then ToFront.
                    currentLevelController.ToBack();
                }

                currentLevel = level;
                controller.ToFront ();
            }
            
            if (onLevelSwitched != null) {
                onLevelSwitched(level);
            }
        }
		
		// 载入指定资源Bundle，载入后触发从onLoadOver回调，参数为指定载入的配置
        private IEnumerator Co_LoadAssetBundle(LevelConfig config, System.Action<LevelConfig> onLoadOver){
            string bundleName = config.resourceOtaBundleName;
            // The outer loop repeats until the bundle can be fetched, so this coroutine ends only
            // after a successful load.
            while (OTA.OTAManager.Instance().GetAssetBundle(bundleName, false) == null) {
                float loadingStartTime = Time.time;
                int lakeTownVersion = OTA.OTAManager.Instance().GetBundleLatestVersion(bundleName);
                // Loads the latest known version of the bundle from cache or network.
                var loadingProgress = OTA.OTAManager.Instance().LoadOrDownloadAssetBundle(bundleName, lakeTownVersion, false, true);
                
                while (loadingProgress != null && loadingProgress.MoveNext()) {
                    if (this.onOTALoading != null) {
                        // A null progress value is reported as 0, and any other value is converted
                        // to double, so it has to be numeric.
                        if(loadingProgress.Current == null){
                            this.onOTALoading(0, config);
                        }else{
                            this.onOTALoading(System.Convert.ToDouble(loadingProgress.Current), config);
                        }
                    }
                    yield return null;
                }
                float deltaTime = Time.time - loadingStartTime;
                // An attempt shorter than half a second waits 2 seconds before the check, so a
                // fast failure does not show the dialog immediately.
                if (deltaTime < 0.5f) {
                    yield return new WaitForSeconds(2f);
                }
                if (OTA.OTAManager.Instance().GetAssetBundle(bundleName, false) == null) {
					// 此处循环不断重试，直到OTA成功
                    mReDownloadLevOTA = false;
                    GameObject confirmDialog = MenuMgrCS.getInstance().PushNGUIMenuPane(NGUIMenuPaneName.ConfirmDialog, null);
                    ConfirmDialogCS con = confirmDialog.GetComponent<ConfirmDialogCS>();
                    con.HaveRightBtn(false);
                    con.HaveCloseBtn(false);
                    con.SetContent(NGUIMediator.GetLocalizedString("Error.Network_error"));
                    con.SetLeftBtnText(NGUIMediator.GetLocalizedString("FTE.Retry"));
                    con.OkDelegation = () => { mReDownloadLevOTA = true; };
                    
                    // Waits frame by frame until the single retry button's delegate sets the flag,
                    // and then the outer loop downloads again.
                    while(!mReDownloadLevOTA){
                        yield return 0;
                    }
                }
            }
			
			// Reached only after the bundle is available.
			if(onLoadOver != null){
				onLoadOver(config);
			}
        }
		
        // 获取指定level的默认配置
        public LevelConfig GetLevelConfig(int level, int cityIndex){
            LevelConfig config = null;
            MapLevelConfig mapLevelConfig;
            // Config keys are strings, so city 0 and level 2 look up "0" in configList and then
            // "2" in that city's map.
            cityMapConfig.configList.TryGetValue (System.Convert.ToString(cityIndex), out mapLevelConfig);
            if (mapLevelConfig != null) {
                mapLevelConfig.levelConfigMap.TryGetValue(System.Convert.ToString(level), out config);
            }
            return config;
        }
        
		// 初始化LevelControllerManager
        public void Init(){
            // -1 makes sure the first LoadLevel call never matches the current state.
            currentLevel = -1;
            currentCityIndex = -1;
            
            RegisterStaticEventHandler();
            
            RestartEventTrigger.RegisterEvent( this.OnRestart);
            
            TextAsset configTextAsset = Resources.Load<TextAsset>(CONFIG_PATH);
            if (configTextAsset != null) {
                // When the asset is missing, cityMapConfig stays unset.
                this.cityMapConfig = (CityMapConfig)JsonReader.Deserialize(configTextAsset.text, typeof(CityMapConfig));
            }
        }
        
        private void RegisterStaticEventHandler(){
            LevelController.onLevelLoaded += new System.Action<int, ILevelController>(this.OnLevelLoaded);
        }
        
        private void UnregisterStaticEventHandler(){
            // A new delegate removes the earlier one because delegate equality compares both
            // target and method.
            LevelController.onLevelLoaded -= new System.Action<int, ILevelController>(this.OnLevelLoaded);
        }
        
        void OnDestroy(){
            this.UnregisterStaticEventHandler();
            // Clears the subscribers of the manager's own events along with the static
            // subscription.
            this.onLevelLoaded = null;
            this.onLevelSwitched = null;
            this.onOTALoading = null;
        }
        
        private void OnRestart(){
            // Only building controllers are hidden and released; the rest are dropped when the map
            // is cleared.
            foreach (var level in controllerMap.Values){
                var buildingController = level as IBuildingController;
                
                if (buildingController != null){
                    buildingController.Hide();
                    buildingController.ReleaseAll();
                }
            }

            controllerMap.Clear();
            // OnDestroy is reused to unsubscribe the static handler and clear the events, so Init
            // has to run again before levels load.
            this.OnDestroy();
        }
        
        // 缺少配置引起的异常
        public sealed class MissingConfigException : System.Exception
        {
            /// <summary>
            /// The message carries both numbers, and the properties expose them to the code that
            /// catches the exception.
            /// </summary>
            public MissingConfigException(int _level, int _cityIndex):base(string.Format("Failed to find config for level {0}, cityOrder {1}!",_level,_cityIndex))
            {
                this.level = _level;
                this.cityIndex = _cityIndex;
            }

            public int level
            {
                get;
                private set;
            }

            public int cityIndex
            {
                get;
                private set;
            }
        }

    }
}
