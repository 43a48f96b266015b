/*
 * Runs one round of the chest shooting game and restarts it after each reward. InitializeGame
 * clears the effects and the bow, replaces the chests with one per transForChests slot (IDs from
 * 1), registers the server result callback and activates the chests a frame later. A chest click
 * aims and shoots the bow. The arrow hit marks that chest Hit and the others Closed and asks the
 * model for the result; the reply sets the reward, updates item counts and moves the chest to
 * ShowReward. When the icon lands the reward menu opens, and closing it starts a new round.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using fortress.ShootGame.VO;
using System;

using fortress.Models;
using fortress.Themes;

namespace fortress.ShootGame
{
    public class ShootGameMenu : MonoBehaviour
    {
        public ShootGameChest originChest;
        public ShootGameBow bow;
        public Transform trans_finalRewardIcon;
        public Transform[] transForChests;
        public Transform[] transForChestEffects;

        public Transform transForMainEffect;


        [SerializeField]
        private UITexture background;

        private ShootGameState currentState;
        private List<ShootGameChest> allManagedChests = new List<ShootGameChest>();
        private bool useChestIconOfHallowsDay = true;

        [SerializeField]
        private ShootGameRewardMenu rewardInfoMenu;
        [SerializeField]
        private GameObject helpMenu;
        [SerializeField]
        private GameObject maskForShooting;

        [SerializeField]
        private ShootGameEffect effectManager;

        public AudioClip audioClip_GetReward;


        [SerializeField]
        private GambleModelPorxy model;

        /// <summary>
        /// -1 means no chest is selected or no reward has arrived yet. Valid chest IDs start at 1.
        /// </summary>
        private int selectedChestId = -1;
        private int rewardItemId = -1;

        /// <summary>
        /// Default token cost and token item. Both are replaced from the requiredToken and tokenId
        /// parameters when a result arrives.
        /// </summary>
        private int consumedTokens = 1;
        private int tokenItemId = 599;

        private int consumedTokensNext = 1;

        private Hashtable myParam;

        private Dictionary<int, string> dicChestIcons;

        private ThemeData_ShootGame currentTheme;
        private GameObject effectOfScene;


        private void Start()
        {
            // Overrides any serialized value, so a ShootGameEffect must sit on the same
            // GameObject.
            effectManager = GetComponent<ShootGameEffect>();
            InitializeGame();
        }
        void Update()
        {
            // Pressing P sends the selected chest straight to ShowReward.
            if (Input.GetKeyDown(KeyCode.P))
            {
                if (selectedChestId > 0)
                {
                    ShootGameChest chest = GetChestByID(selectedChestId);
                    chest.SetState(ShootGameChestState.ShowReward);
                }
            }
            // Escape closes the game only on Android or in the macOS editor.
            if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.OSXEditor)
            {
                if (Input.GetKeyDown(KeyCode.Escape))
                {
                    CloseSelf();
                    return;
                }
            }
        }

        /// <summary>
        /// Lets the model react when the menu is destroyed.
        /// </summary>
        void OnDestroy()
        {
            if (model != null)
            {
                model.DoSomethingOnPop();
            }
        }

        internal void SetParam(Hashtable param)
        {
            myParam = param;
        }

        /// <summary>
        /// Needs SetParam first, because myParam is indexed without a null check. An invalid
        /// themeCategory falls back to Normal. When the key is absent no theme is applied, and
        /// chests keep their prefab sprites.
        /// </summary>
        internal void InitByParam()
        {
            if (myParam["showTutorial"] != null && Convert.ToBoolean(myParam["showTutorial"]))
            {
                OpenHelpMenu();
            }
            if (myParam["themeCategory"] != null)
            {
                int intCategory = Global.INT32(myParam["themeCategory"]);
                if (Util.CheckEnumContainsValue(typeof(Constant.FestivalThemeCategory), intCategory))
                {
                    InitializeTheme((Constant.FestivalThemeCategory)intCategory);
                }
                else
                {
                    InitializeTheme(Constant.FestivalThemeCategory.Normal);
                }
            }
        }

        private void InitializeTheme(Constant.FestivalThemeCategory themeCategory)
        {
            Debug.Log("Theme of shootGame is: " + themeCategory.ToString());
            ThemeConfig_ShootGame themeConfig = GetComponent<ThemeConfig_ShootGame>();
            if (themeConfig != null)
            {
                themeConfig.InitializeTheme(themeCategory);
                currentTheme = themeConfig.GetCurrentThemeData();

                // Only chest IDs 1 to 3 get themed sprites. A fourth chest would keep its prefab
                // chest and shadow sprites but still get the themed selection sprite.
                dicChestIcons = new Dictionary<int, string>();
                dicChestIcons.Add(1, currentTheme.sprite_chest1);
                dicChestIcons.Add(2, currentTheme.sprite_chest2);
                dicChestIcons.Add(3, currentTheme.sprite_chest3);

                effectManager.oriEffect_sceneMain = currentTheme.sceneThemeEffect;

                effectManager.oriEffect_light = currentTheme.magicLightEffect;


                effectManager.PlayMainSceneEffect(transForMainEffect);

                if (background != null)
                {
                    background.mainTexture = currentTheme.background;
                }
                
            }
        }

        /// <summary>
        /// Chest sprites follow the theme only if InitializeTheme ran before this call; otherwise
        /// they change from the next round.
        /// </summary>
        private void InitializeGame()
        {
            effectManager.ResetToDefault();
            bow.Reset();

            // Refreshed every round, so the most recently initialized menu sets this value for all
            // chests.
            s_trans_finalRewardIcon = trans_finalRewardIcon;
            selectedChestId = -1;
            rewardItemId = -1;

            // remove all previous chest.  
            for (int i = allManagedChests.Count - 1; i >= 0; i--)
            {
                GameObject.Destroy(allManagedChests[i].gameObject);
            }
            // Destroy only takes effect at the end of the frame, so the list is cleared here
            // rather than waiting for the objects to be gone.
            allManagedChests.Clear();

            if (originChest != null)
            {
                for (int i = 0; i < transForChests.Length; i++)
                {
                    ShootGameChest chest = Instantiate(originChest) as ShootGameChest;
                    chest.transform.parent = transForChests[i];
                    chest.transform.localPosition = Vector3.zero;
                    chest.transform.localScale = Vector3.one;
                    chest.transform.localRotation = Quaternion.identity;

                    // Slot index 0 becomes chest ID 1, matching the dicChestIcons keys and
                    // GetTransformOfChestEffect.
                    int chestOrder = i + 1;
                    InitChestData(ref chest, chestOrder);

                    allManagedChests.Add(chest);
                }
            }

            if (rewardInfoMenu != null)
            {
                rewardInfoMenu.gameObject.SetActive(false);
            }

            model.RegisterReceiveChestResult(ReceivedResultForSelectChest);

            StartCoroutine(GameStart());
        }
        private void InitChestData(ref ShootGameChest chest, int id)
        {
            if (chest != null)
            {
                chest.SetState(ShootGameChestState.Closed);
                chest.onSelect = ShootArrow;
                chest.ID = id;
                chest.onShowRewardFinished = OpenRewardInfoMenu;
                if (currentTheme != null)
                {
                    if (dicChestIcons.ContainsKey(id))
                    {
                        chest.sptChest.spriteName = dicChestIcons[id];
                        chest.sptShadow.spriteName = currentTheme.sprite_shadowOfChest;
                    }
                    chest.sptSelected.spriteName = currentTheme.sprite_selection;
                }
            }
        }
        /// <summary>
        /// Deferred to the end of the frame. Chest Start writes Closed through InitToDefault, which
        /// would replace an Actived set earlier.
        /// </summary>
        private IEnumerator GameStart()
        {
            yield return new WaitForEndOfFrame();

            foreach (ShootGameChest chest in allManagedChests)
            {
                chest.SetState(ShootGameChestState.Actived);
            }
        }
        /// <summary>
        /// Stores the selection first so OnArrowHit and the server reply can find the chest. The
        /// arrow's onHit is assigned after Shoot, on the clone Reset created. The shooting mask
        /// stays up until OpenRewardInfoMenu hides it.
        /// </summary>
        private void ShootArrow(int chestId)
        {
            this.selectedChestId = chestId;

            ShootGameChest chest = GetChestByID(chestId);
            if (chest != null && bow != null)
            {
                bow.targetForShooting = chest.tranForHit;
                bow.Aim();
                bow.Shoot();

                ShootGameArrow arrow = bow.Arrow;
                arrow.onHit = OnArrowHit;
            }

            EnableMaskOfShooting();
        }

        private ShootGameChest GetChestByID(int chestId)
        {
            return allManagedChests.Find(c => c.ID == chestId);
        }
        private void SendRequestToServer_ChestResult(int chestId)
        {
            if (myParam != null)
            {
                model.GetResultForSelectChest(1, 0);
            }
        }
        /// <summary>
        /// Called by the model when the result arrives. ShowReward is set at once, but the chest
        /// leaves its Hit state only after 1.5 s. Tokens are charged by consumedTokens and the
        /// prize count rises by one, so requiredToken 3 gives ChangeItemCount(tokenId, -3) and
        /// ChangeItemCount(prize, 1).
        /// </summary>
        private void ReceivedResultForSelectChest(HashObject obj)
        {
            this.rewardItemId = Global.INT32(obj["prize"]);

            ShootGameChest chest = GetChestByID(selectedChestId);
            if (chest != null)
            {
                RewardInfoData rewardInfo = model.GetItemInfo(rewardItemId);
                chest.reward.InitData(rewardInfo);
                chest.SetState(ShootGameChestState.ShowReward);

                if (myParam["requiredToken"] != null)
                {
                    consumedTokens = System.Convert.ToInt32(myParam["requiredToken"]);
                }

                if (myParam["tokenId"] != null)
                {
                    tokenItemId = System.Convert.ToInt32(myParam["tokenId"]);
                }


                model.ChangeItemCount(tokenItemId, -1 * this.consumedTokens);// consume tokens
                // 更新获得的物品的数量
                model.ChangeItemCount(rewardItemId, 1);// 物品数量默认获得１

                model.UpdateAdvancedGambleInfo(myParam);

                effectManager.PlayLightEffect(GetTransformOfChestEffect(chest.ID));
            }
        }

        /// <summary>
        /// Maps a chest ID to its effect slot, ID 1 to index 0. IDs below 1 or past the array give
        /// null, which the effect manager ignores.
        /// </summary>
        private Transform GetTransformOfChestEffect(int chestId)
        {
            Transform trans = null;
            if (transForChestEffects != null && chestId > 0 && (chestId - 1) < transForChestEffects.Length)
            {
                trans = transForChestEffects[chestId - 1];
            }
            return trans;
        }

        /// <summary>
        /// With a menu manager the pane is popped; without one the round is simply restarted.
        /// </summary>
        public void CloseSelf()
        {
            if (MenuMgrCS.getInstance() != null)
            {
                MenuMgrCS.getInstance().PopNGUIMenuPane();
            }
            else
            {
                ResetToNewGame();
            }
        }

        public void ResetToNewGame()
        {
            InitializeGame();
        }

        /// <summary>
        /// Static so the chest states can reach the fly-to transform without a menu reference.
        /// </summary>
        static Transform s_trans_finalRewardIcon;
        internal static Transform GetFinalTransformOfRewardIcon()
        {
            return s_trans_finalRewardIcon;
        }


        /// <summary>
        /// Ignored when nothing is selected. The chosen chest goes to Hit, the request is sent and
        /// a 3 s hit effect plays at its slot. Every other chest is set to Closed.
        /// </summary>
        private void OnArrowHit()
        {
            if (selectedChestId > 0)
            {
                foreach (ShootGameChest chest in allManagedChests)
                {
                    if (chest.ID == selectedChestId)
                    {
                        chest.SetState(ShootGameChestState.Hit);

                        SendRequestToServer_ChestResult(selectedChestId);


                        Transform tranEffect = GetTransformOfChestEffect(chest.ID);
                        effectManager.PlayHitEffect(tranEffect, 3f);
                    }
                    else
                    {
                        chest.SetState(ShootGameChestState.Closed);
                    }
                }
            }
        }

        /// <summary>
        /// Called by the chest when its icon lands. Continuing is allowed when the remaining tokens
        /// cover the cost, so 2 tokens against a cost of 3 does not allow it.
        /// </summary>
        private void OpenRewardInfoMenu()
        {
            if (rewardInfoMenu != null)
            {
                if (rewardItemId > 0)
                {
                    RewardInfoData rewardInfo = model.GetItemInfo(rewardItemId);
                    rewardInfoMenu.InitData(rewardInfo);
                }

                int tokenCount = model.GetTokenCount(tokenItemId);
                rewardInfoMenu.SetCouldContinuePlay(tokenCount >= consumedTokens);

                rewardInfoMenu.gameObject.SetActive(true);
            }
            DisableMaskOfShooting();

            if (audioClip_GetReward != null)
            {
                SoundMgr.instance().PlayEffect(audioClip_GetReward, false);
            }
        }

        /// <summary>
        /// Hides the reward menu and starts a new round, which destroys the current chests.
        /// </summary>
        public void CloseRewardInfoMenu()
        {
            if (rewardInfoMenu != null)
            {
                rewardInfoMenu.gameObject.SetActive(false);
            }
            InitializeGame();
        }

        public void CloseHelpMenu()
        {
            helpMenu.SetActive(false);
        }

        private void OpenHelpMenu()
        {
            helpMenu.SetActive(true);
        }

        private void EnableMaskOfShooting()
        {
            if (maskForShooting != null)
            {
                maskForShooting.gameObject.SetActive(true);
            }
        }

        private void DisableMaskOfShooting()
        {
            if (maskForShooting != null)
            {
                maskForShooting.gameObject.SetActive(false);
            }
        }
    }
}
