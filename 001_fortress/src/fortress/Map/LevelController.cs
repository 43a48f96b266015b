/*
 * Base class for map-screen level controllers: a subclass calls OnLevelLoaded when its level is
 * ready, which raises a static event that LevelControllerManager subscribes to in Init.
 */
using System;
using UnityEngine;

namespace fortress.Map{
    // 地图界面的关卡控制器
    public abstract class LevelController : GestureController, IGestureController, ILevelController{
        internal static event Action<int, ILevelController> onLevelLoaded;
        
        public abstract void ToFront();
        
        public abstract void ToBack();
        
        protected void OnLevelLoaded(int level){
            if (onLevelLoaded != null) {
                onLevelLoaded (level, this);
            }
        }
        
        public GameObject GetGameObject(){
            return gameObject;
        }
    }
}
