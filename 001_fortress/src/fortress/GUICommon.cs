/*
 * Gives C# views a singleton front for game functions that a script-side class provides, and that
 * class is found by name the first time it is needed. Each public method forwards to that instance
 * through the GUICommonJS property and adds little of its own. The additions are a default toast
 * time, skipping gem changes of zero, and freeing the tutorial display before forcing the current
 * step complete. KnightInfo and ShopItem are plain data objects that the implementation returns.
 */
using System;
using fortress.Views;
using UnityEngine;

namespace fortress
{
    public class GUICommon : SingletonMonoBehaviour<GUICommon>
    {
        /// <summary>
        /// Holds the cached implementation, which stays null until the type lookup in GUICommonJS
        /// succeeds.
        /// </summary>
        private IGUICommonJS mGUICommonJS;

        /// <summary>
        /// This is the contract the loaded implementation must fulfil. The cast in GUICommonJS
        /// throws InvalidCastException if the created object does not implement it.
        /// </summary>
        public interface IGUICommonJS
        {
            void ToastMsg(string msg, float time);
            void PopMenu(string menuName);
            void ForceCompleteCurFte();
            void RegistNetCallbackListener(string url, Action<bool, HashObject> listener);
            bool IsFteNotDone(int fteId);
            void ShowBuildingMenu(int buildingId, int tabIndex);
            bool CheckHaveBuilding(int buildingId);
            void BlockGestureInput(float duration);
            void ChangeGems(int change);
            bool IsTacticsTroop(int troopId);
            HashObject GetGameSeed();
            void AddItem(int itemId, int num);
            void OpenMyItemMenu();
            void PushPaymentMenu();
            KnightInfo GetKnightBaseInfo(int knightId);
            ShopItem GetShopItemInfo(int itemId);
            void BuyShopItem(int itemId, int count, Action<int> buySuccess);
            void PushCrossWorldEvtMenu();
        }

        public class KnightInfo
        {
            public int knightId;
            public int kId;
            public int level;
            public int starLev;
            public string showName;
            public int cityOrder;
            public int generalStatus;
        }

        public class ShopItem
        {
            public bool isExistInShop;
            public int originPrice;
            public int salePrice;
        }

        /// <summary>
        /// Shows the toast for a default of 4.5 seconds.
        /// </summary>
        public void ToastMsg(string msg)
        {
            ToastMsg(msg, 4.5f);
        }

        public void ToastMsg(string msg, float time)
        {
            GUICommonJS.ToastMsg(msg, time);
        }

		public void PopMenu(string menuName)
		{
			GUICommonJS.PopMenu(menuName);
		}

		public void RegistNetCallbackListener(string url, Action<bool, HashObject> listener)
        {
            GUICommonJS.RegistNetCallbackListener(url, listener);
        }

		public bool CheckHaveBuilding(int buildingId)
		{
            return GUICommonJS.CheckHaveBuilding(buildingId);
        }
		
		public void ShowBuildingMenu(int buildingId, int tabIndex)
        {
            GUICommonJS.ShowBuildingMenu(buildingId, tabIndex);
        }

        public void BlockGestureInput(float duration)
        {
            GUICommonJS.BlockGestureInput(duration);
        }

        public bool IsFteNotDone(int fteId)
        {
            return GUICommonJS.IsFteNotDone(fteId);
        }

        /// <summary>
        /// Frees the NewFteDisplayMgrNGUI singleton first, and only then asks the implementation to
        /// complete the step.
        /// </summary>
        public void ForceCompleteCurFte()
        {
            SingletonMonoBehaviour<NewFteDisplayMgrNGUI>.Instance.Free();
            GUICommonJS.ForceCompleteCurFte();
        }

        public void ChangeGems(int change)
        {
            // A change of zero is never forwarded.
            if (change != 0)
            {
                GUICommonJS.ChangeGems(change);
            }
        }


        public bool IsTacticsTroop(int troopId)
        {
            return GUICommonJS.IsTacticsTroop(troopId);
        }

        public HashObject GetGameSeed()
        {
            return GUICommonJS.GetGameSeed();
        }

        public void AddItem(int itemId, int num)
        {
            GUICommonJS.AddItem(itemId, num);
        }

        public void OpenMyItemMenu()
        {
            GUICommonJS.OpenMyItemMenu();
        }

        public void PushPaymentMenu()
        {
            GUICommonJS.PushPaymentMenu();
        }

        public KnightInfo GetKnightBaseInfo(int knightId)
        {
            return GUICommonJS.GetKnightBaseInfo(knightId);
        }
        public ShopItem GetShopItemInfo(int itemId)
        {
            return GUICommonJS.GetShopItemInfo(itemId);  
        }

        public void BuyShopItem(int itemId, int count, Action<int> buySuccess)
        {
            GUICommonJS.BuyShopItem(itemId, count, buySuccess);
        }

        /// <summary>
        /// Creates the implementation lazily. The type is resolved by name from the UnityScript
        /// assembly and built with its parameterless constructor. If the type cannot be found, the
        /// property returns null and the lookup runs again on the next access. Once the field is
        /// set, the same instance serves every later call.
        /// </summary>
        private IGUICommonJS GUICommonJS
        {
            get
            {
                if (mGUICommonJS == null)
                {
                    var type = Global.GetType("Assembly-UnityScript.GUICommonJSImpl");
                    if (type != null)
                    {
                        var jsInstance = Activator.CreateInstance(type);
                        if (jsInstance != null)
                        {
                            mGUICommonJS = (IGUICommonJS)jsInstance;
                        }
                    }
                }
                return mGUICommonJS;
            }
        }

        public void PushCrossWorldEvtMenu()
        {
            GUICommonJS.PushCrossWorldEvtMenu();
        }
    }
}
