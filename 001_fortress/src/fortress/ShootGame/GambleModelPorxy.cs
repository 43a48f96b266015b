using System;
using System.Collections;
using UnityEngine;
using fortress.ShootGame.VO;

namespace fortress.ShootGame
{
    /// <summary>
    /// The shooting game's way to the rest of the game: the server's prize, the player's items and
    /// tokens, the items' names and icons. The game's own model (GambleModelJ) sits on the game's
    /// object beside ShootGameMenu; the server's prize comes back through the callback the menu
    /// registers.
    /// </summary>
    public abstract class GambleModelPorxy : MonoBehaviour
    {
        private Action<HashObject> onReceivedChestResult;

        /// <summary>
        /// The menu registers on every new round; the callback registered last is the one called,
        /// so a prize is handled once.
        /// </summary>
        public void RegisterReceiveChestResult(Action<HashObject> callback)
        {
            onReceivedChestResult = callback;
        }

        /// <summary>
        /// Hands the server's answer (with its "prize") to the menu.
        /// </summary>
        protected void InvokeReceivedChestResult(HashObject result)
        {
            if (onReceivedChestResult != null)
            {
                onReceivedChestResult(result);
            }
        }

        /// <summary>
        /// Asks the server for the prize of the chest shot at; the answer goes to the registered
        /// callback.
        /// </summary>
        public abstract void GetResultForSelectChest(int isAdvanced, int price);

        public abstract RewardInfoData GetItemInfo(int itemId);

        /// <summary>
        /// Adds a positive count of the item to the player's items, takes a negative one away.
        /// </summary>
        public abstract void ChangeItemCount(int itemId, int itemCount);

        /// <summary>
        /// Runs when the game's screen closes.
        /// </summary>
        public abstract void DoSomethingOnPop();

        public abstract int GetTokenCount(int tokenId);

        /// <summary>
        /// Asks the server for the tokens the next round takes and writes them into param
        /// ("requiredToken", "tokenId").
        /// </summary>
        public abstract void UpdateAdvancedGambleInfo(Hashtable param);
    }
}
