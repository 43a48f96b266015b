/*
 * Runs the screen for a 16-card memory-matching mini-game on top of a CardFlipGameController. Show
 * registers the pane with the controller and requests the game state. The controller then calls
 * back through the ICardFlipGameView Notify methods, and those calls rebuild the labels, masks,
 * match counters and card grid or start coroutines that animate flips, matches, mismatches and
 * claims. Player actions such as card taps, help, new game, buying turns and claiming are
 * forwarded to the controller as requests. While a request or animation is running, NGUI input is
 * switched off through EnableUIInput and switched back on when it ends. Cards are numbered 1 to 16
 * in AwakeInit and stored at mFlipCards[pos - 1], and the particle effects are created on first
 * use and then reused.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using fortress.Controllers.CardFlipGame;
using fortress.DataClasses.CardFlipGame;
using fortress.Views.Common;

namespace fortress.Views.CardFlipGame
{
    public class CardFlipGameMainPane : NGUIMenuPane, ICardFlipGameView
    {
        /// <summary>
        /// Source of all game state and target of every request; the pane registers with it in Show
        /// and unregisters in each hide or clean override.
        /// </summary>
        [SerializeField] private CardFlipGameController controller;
        [SerializeField] private GameObject mainPaneGo;
        [SerializeField] private UILabel actTimeTitleLab;
        [SerializeField] private UILabel gameDescLab;

        /// <summary>
        /// Counts down to the activity end, or to the exchange end once the activity has ended;
        /// NotifyGameTime picks which.
        /// </summary>
        [SerializeField] private UILabel actTimeLeftLab;
        [SerializeField] private UILabel sageTowerLab;

        /// <summary>
        /// Shown when no turn is regenerating; UpdateTurnLeft toggles it against turnNoFullGo so
        /// exactly one of the two is visible.
        /// </summary>
        [SerializeField] private GameObject turnFullGo;
        [SerializeField] private UILabel turnFullLab;

        /// <summary>
        /// Shown while a turn is regenerating; carries the turn counts and the resume countdown
        /// refreshed by NotifyGameTime.
        /// </summary>
        [SerializeField] private GameObject turnNoFullGo;
        [SerializeField] private UILabel turnNoFullLab;
        [SerializeField] private UILabel turnResumeTimeLab;

        [SerializeField] private UISprite avatarSp;
        [SerializeField] private UITexture avatarTex;
        /// <summary>
        /// Covers the board whenever the controller reports no game in progress (see
        /// CheckGameMask).
        /// </summary>
        [SerializeField] private GameObject maskGo;
        [SerializeField] private UISprite gameEndMaskSp;
        [SerializeField] private GameObject actEndMaskGo;
        /// <summary>
        /// Shown by CheckTurnZeroHint when turns run out in a running game that still has face-down
        /// cards.
        /// </summary>
        [SerializeField] private GameObject turnZeroMaskGo;

        [SerializeField] private NGUITextureButton helpBtn;
        [SerializeField] private NGUITextureButton openNewGameBtn;
        [SerializeField] private NGUITextureButton buyTurnBtn;
        [SerializeField] private UILabel buyTurnCostLab;
        [SerializeField] private UILabel buyTurnLimitLab;
        [SerializeField] private UILabel turnNumBuyOnceLab;
        [SerializeField] private NGUITextureButton claimBtn;

        /// <summary>
        /// Instantiated under matchInfoGo until there is one row per symbol type (see
        /// InitMatchInfo).
        /// </summary>
        [SerializeField] private GameObject matchInfoPrefab;
        [SerializeField] private GameObject matchInfoGo;
        [SerializeField] private UIGrid matchInfoGrid;
        /// <summary>
        /// Cloned 16 times in AwakeInit to build the board.
        /// </summary>
        [SerializeField] private GameObject flipCardPrefab;
        [SerializeField] private UIGrid cardsGrid;

        [SerializeField] private GameObject cardsGridGo;
        [SerializeField] private GameObject cardParParentGo;
        [SerializeField] private GameObject parParentGo;

        [SerializeField] private GameObject cardHoldParPrefab;
        [SerializeField] private GameObject cardEvertParPrefab;
        [SerializeField] private GameObject cardMatchParPrefab;
        /// <summary>
        /// Scene particle objects reused for the two trails that fly from a matched pair to the
        /// symbol's counter row.
        /// </summary>
        [SerializeField] private GameObject matchFlyParGo1;
        [SerializeField] private GameObject matchFlyParGo2;
        [SerializeField] private GameObject addMatchParPrefab;

        /// <summary>
        /// Placed at the turn label and shown for 1.5 s by TurnAddAni when turns are added.
        /// </summary>
        [SerializeField] private GameObject turnAddPar;

        [SerializeField] private GameObject btnHintPrefab;
        /// <summary>
        /// Backing field for IsActivityEnd. It starts false, so the true assigned in AwakeInit
        /// counts as a change and sets the title label.
        /// </summary>
        private bool mIsActivityEnd = false;

        /// <summary>
        /// Card components in board order, so index 0 holds position 1. AwakeInit fills all 16
        /// slots, and every other method assumes they exist.
        /// </summary>
        private ItemFlipCard[] mFlipCards = new ItemFlipCard[16];
        /// <summary>
        /// Maps each symbol id to its counter row. InitMatchInfo rebuilds it, and it serves as the
        /// target of the match effects and the lookup for SetMatchedNum.
        /// </summary>
        private Dictionary<int, ItemMatchInfo> mSym2MatchCom = new Dictionary<int, ItemMatchInfo>();

        /// <summary>
        /// Backing fields for the properties of the same names below; each effect is created once
        /// under cardParParentGo and then reused.
        /// </summary>
        private GameObject mCardHoldParGo;
        private GameObject mCardEvertGo1;
        private GameObject mCardEvertGo2;
        private GameObject mCardMatchParGo1;
        private GameObject mCardMatchParGo2;
        private GameObject mAddMatchParGo;

        /// <summary>
        /// Backing field for BuyTurnHintGo, created on first use.
        /// </summary>
        private GameObject mBuyTurnHintGo;
        private GameObject mClaimHintGo;
        /// <summary>
        /// Backing field for EnableUIInput; OnBackButton reads it through the property.
        /// </summary>
        private bool mEnableInput = true;

        /// <summary>
        /// Controller callback carrying the full game state. It redraws everything, shows the main
        /// pane and then re-lays out both grids, because InitGame may have added or removed match
        /// rows. It then claims automatically if every card is already flipped and opens the
        /// tutorial when the controller asks for it.
        /// </summary>
        public void NotifyGameInit()
        {
            InitGame();

            NGUITools.SetActiveSelf(mainPaneGo, true);

            cardsGrid.Reposition();
            matchInfoGrid.Reposition();

            CheckAutoClaim();

            if (controller.IsShowTutorial())
            {
                OnHelpBtn();
            }
        }

        /// <summary>
        /// Runs when the activity ends. The property setters update the title label, masks and
        /// claim button, then the turn display and buy button are refreshed.
        /// </summary>
        public void NotifyActivityEnd()
        {
            IsActivityEnd = controller.IsActivityEnd;
            IsInGame = controller.IsInGame;

            UpdateTurnLeft();
        }

        /// <summary>
        /// Response to ReqFlipCard. The hold effect and input block set by the request are cleared
        /// first, whatever the result; a failed response changes nothing else. With needSyncData, a
        /// one-button dialog is shown whose OK requests the full game state again. Otherwise the
        /// board is tidied and the flip is animated.
        /// </summary>
        public void NotifyCardFlip(int pos, CardFlipGameDataClass.CardFlipRet data)
        {
            OnRequestingCardSym(pos, false);

            if (data.suc)
            {
                if (data.needSyncData)
                {
                    GameObject dialogGo = MenuMgrCS.getInstance().PushNGUIMenuPane(NGUIMenuPaneName.ConfirmDialog, null);
                    ConfirmDialogCS dialogCom = dialogGo.GetComponent<ConfirmDialogCS>();
                    dialogCom.SetContent(NGUIMediator.GetLocalizedString("MessagesModal.MemoryGameNetWorkError"));
                    dialogCom.HaveRightBtn(false);
                    dialogCom.HaveCloseBtn(false);
                    dialogCom.OkDelegation = delegate()
                    {
                        ReqGameInit();
                    };
                }
                else
                {
                    if (CardFlipGameDataClass.IsPosValid(pos))
                    {
                        // Scans positions 1 to 16. This turn's one or two picks and any matched
                        // card are left alone, and every other face-up card is turned down with
                        // haveBlockInput true, so these flips leave input alone.
                        for (int i = 1; i <= 16; i++)
                        {
                            if (i != controller.CurTurn1FlipPos &&
                                i != controller.CurTurn2FlipPos &&
                                !mFlipCards[i - 1].IsCovered &&
                                !mFlipCards[i - 1].IsMatched)
                            {
                                CoHelper.Instance.StartCo(FlipCardCovered(i, true));
                            }
                        }

                        // A valid second position means this response completes a pair, so
                        // data.symbol belongs to the second card and data.isMatched chooses the
                        // match or mismatch branch.
                        if (CardFlipGameDataClass.IsPosValid(controller.CurTurn2FlipPos))
                        {
                            CoHelper.Instance.StartCo(FlipSecondCardAni(
                                controller.CurTurn1FlipPos,
                                controller.CurTurn2FlipPos,
                                data.symbol,
                                data.isMatched));
                        }
                        else
                        {
                            // First pick of a turn: isFirstCard true selects the first evert
                            // effect, and the card is drawn unmatched.
                            CoHelper.Instance.StartCo(FlipCardFaceUp(true, pos, data.symbol, false, false));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Redraws the board for a freshly opened game, then refreshes the menu head display.
        /// </summary>
        public void NotifyNewGameStart()
        {
            InitGame();

            UpdateMenuHeadMithri();
        }

        /// <summary>
        /// Refreshes the turn display and menu head on every turn change. When turns were added, it
        /// plays the add effect, recomputes the remaining purchases as limit minus bought (limit 5
        /// and bought 2 shows 3) and rechecks the zero-turn mask and hint.
        /// </summary>
        public void NotifyTurnChange(bool isAdd)
        {
            UpdateTurnLeft();
            UpdateMenuHeadMithri();

            if (isAdd)
            {
                Vector3[] corners;
                // The effect is placed at whichever turn label UpdateTurnLeft just made visible.
                if (controller.WillTurnResume)
                {
                    corners = turnNoFullLab.worldCorners;
                }
                else
                {
                    corners = turnFullLab.worldCorners;
                }
                // NGUI worldCorners run bottom-left, top-left, top-right, bottom-right, so
                // averaging [0] and [1] gives the middle of the label's left edge.
                turnAddPar.transform.position = (corners[0] + corners[1]) / 2;

                CoHelper.Instance.StartCo(TurnAddAni());

                buyTurnLimitLab.text = Data.getArString("MemoryGame.ButtonBuyTurnLimit",
                    new KArray((controller.BUY_TURN_TIME_LIMIT - controller.BOUGHT_TURN_TIME).ToString()));

                CheckTurnZeroHint();
            }
        }

        public void NotifyClaim(CardFlipGameDataClass.ClaimSymbolsRet data)
        {
            CoHelper.Instance.StartCo(ClaimSymbolAni(data));
        }

        /// <summary>
        /// Shows countdowns as the controller's end time minus gameTime. Negative remainders are
        /// clamped to 0, so with an end of 1000 and a gameTime of 1005 the label shows zero instead
        /// of -5. The turn resume countdown is updated only while a turn is regenerating.
        /// </summary>
        public void NotifyGameTime(long gameTime)
        {
            long time = 0;

            if (!IsActivityEnd)
            {
                time = controller.ActivityEndTime - gameTime;
                actTimeLeftLab.text = Global.timeFormatStrPlus(time < 0 ? 0 : time);
            }
            else
            {
                time = controller.ExchangeEndTime - gameTime;
                actTimeLeftLab.text = Global.timeFormatStrPlus(time < 0 ? 0 : time);
            }

            if (controller.WillTurnResume)
            {
                time = controller.TurnResumeTime - gameTime;
                turnResumeTimeLab.text = Global.timeFormatStrPlus(time < 0 ? 0 : time);
            }
        }

        /// <summary>
        /// Used by Show and by the resync dialog's OK button.
        /// </summary>
        private void ReqGameInit()
        {
            controller.ReqGameInit();
        }

        /// <summary>
        /// Tap handler wired to every card in AwakeInit. It does nothing while the controller
        /// forbids flipping. Otherwise it shows the hold effect on the card and blocks input until
        /// NotifyCardFlip clears both.
        /// </summary>
        private void ReqFlipCard(int flipPos)
        {
            if (controller.CantFlipCard)
            {
                return;
            }

            OnRequestingCardSym(flipPos, true);
            controller.ReqFlipCard(flipPos);
        }

        private void ReqOpenNewGame()
        {
            controller.ReqOpenNewGame();
        }

        private void ReqBuyTurns()
        {
            controller.ReqBuyTurns();
        }

        private void ReqClaimSymbols()
        {
            controller.ReqClaimSymbols();
        }

        /// <summary>
        /// Claims automatically once every card of a game still in progress is flipped. It is
        /// called on init and after each match.
        /// </summary>
        private void CheckAutoClaim()
        {
            if (controller.IsInGame && controller.IsFlipAllCard)
            {
                ReqClaimSymbols();
            }
        }

        /// <summary>
        /// Opens the tutorial pane with the controller and no payload; NotifyGameInit also calls it
        /// when the controller asks for the tutorial.
        /// </summary>
        private void OnHelpBtn()
        {
            CardFlipGameDataClass.PaneInitData data = new CardFlipGameDataClass.PaneInitData();
            data.controller = this.controller;
            data.data = null;
            MenuMgrCS.getInstance().PushNGUIMenuPane(NGUIMenuPaneName.CardGameTutorial, data);
        }

        /// <summary>
        /// Handler for the tower link label. The switch decides which building id to look for. If
        /// the player has that building, the panes menu is popped and the building's menu is
        /// opened. Otherwise a one-button dialog opens, and its text depends on whether the current
        /// city order is the one the switch case checks. The none value matches no case, so nothing
        /// happens.
        /// </summary>
        private void OnGotoSageTower()
        {
            switch (controller.SAGE_TOWER_SWITCH)
            {
                case CardFlipGameDataClass.SageTowerSwitch.sageTower:
                    {
                        if (GUICommon.Instance.CheckHaveBuilding(20))
                        {
                            MenuMgrCS.getInstance().PopMenu("NGUIMenuPanesMenu");
                            GUICommon.Instance.ShowBuildingMenu(20, MenuMgrCS.BuildingMenuOpenType.GotoSageTower);
                        }
                        else
                        {
                            GameObject dialogGo = MenuMgrCS.getInstance().PushNGUIMenuPane(NGUIMenuPaneName.ConfirmDialog, null);
                            ConfirmDialogCS dialogCom = dialogGo.GetComponent<ConfirmDialogCS>();
                            dialogCom.HaveRightBtn(false);

                            // （未拥有法师塔）
                            if (GameMainCS.GameMainInstance.CurCityOrder != 1)
                            {
                                dialogCom.SetContent(NGUIMediator.GetLocalizedString("MessagesModal.WrongCitySageTower"));
                            }
                            else
                            {
                                dialogCom.SetContent(NGUIMediator.GetLocalizedString("MessagesModal.MemoryGameQuickLink"));
                            }
                        }
                    }
                    break;
                case CardFlipGameDataClass.SageTowerSwitch.lakeTownTower:
                    {
                        if (GUICommon.Instance.CheckHaveBuilding(24))
                        {
                            MenuMgrCS.getInstance().PopMenu("NGUIMenuPanesMenu");
                            GUICommon.Instance.ShowBuildingMenu(24, MenuMgrCS.BuildingMenuOpenType.GotoSageTower);
                        }
                        else
                        {
                            GameObject dialogGo = MenuMgrCS.getInstance().PushNGUIMenuPane(NGUIMenuPaneName.ConfirmDialog, null);
                            ConfirmDialogCS dialogCom = dialogGo.GetComponent<ConfirmDialogCS>();
                            dialogCom.HaveRightBtn(false);

                            // （未拥有法师塔）
                            if (GameMainCS.GameMainInstance.CurCityOrder != 99)
                            {
                                dialogCom.SetContent(NGUIMediator.GetLocalizedString("MessagesModal.WrongLaketownTower"));
                            }
                            else
                            {
                                dialogCom.SetContent(NGUIMediator.GetLocalizedString("MessagesModal.MemoryGameQuickLinkLT"));
                            }
                        }
                    }
                    break;

            }
        }

        /// <summary>
        /// Click handler for each counter row. It builds the detail data from the symbol, its order
        /// and its total matches. If the symbol pop pane is already on top, it is hidden,
        /// re-initialised and shown again instead of pushing a second copy.
        /// </summary>
        private void OnSymbolDetail(int symbol)
        {
            CardFlipGameDataClass.SymDetailPaneData city = new CardFlipGameDataClass.SymDetailPaneData();

            city.symbol = symbol;
            city.symOrder = controller.GetSymbolOrder(symbol);
            city.ownNum = controller.GetTotalMatchNum(symbol);

            NGUIMenuPane curPane = MenuMgrCS.getInstance().GetCurNGUIMenu();
            if (curPane != null && curPane.MenuName == "CardGameSymbolPopPane")
            {
                curPane.HideImmediately();
                curPane.InitWithObject(city);
                curPane.Show();
            }
            else
            {
                MenuMgrCS.getInstance().PushNGUIMenuPane(NGUIMenuPaneName.CardGameSymbolPopPane, city);
            }
        }

        /// <summary>
        /// The getter returns the cached flag that NotifyGameTime uses to choose an end time. The
        /// setter rewrites the title label only when the value actually changes.
        /// </summary>
        private bool IsActivityEnd
        {
            get
            {
                return mIsActivityEnd;
            }
            set
            {
                if (mIsActivityEnd != value)
                {
                    mIsActivityEnd = value;

                    if (mIsActivityEnd)
                    {
                        actTimeTitleLab.text = NGUIMediator.GetLocalizedString("MemoryGame.TextExchangeRemain");
                    }
                    else
                    {
                        actTimeTitleLab.text = NGUIMediator.GetLocalizedString("MemoryGame.TextEventTimeRemain");
                    }
                }
            }
        }

        /// <summary>
        /// Reads controller state rather than arguments. The activity-end mask follows
        /// IsActivityEnd, the board mask shows outside a game, and gameEndMaskSp is disabled after
        /// the activity ends and enabled before. The buy button is updated before CheckTurnZeroHint
        /// because that method reads buyTurnBtn.isEnabled.
        /// </summary>
        private void CheckGameMask()
        {
            NGUITools.SetActive(actEndMaskGo.gameObject, controller.IsActivityEnd);
            NGUITools.SetActive(maskGo.gameObject, !controller.IsInGame);

            if (controller.IsActivityEnd)
            {
                gameEndMaskSp.enabled = false;
            }
            else
            {
                gameEndMaskSp.enabled = true;
            }

            buyTurnBtn.isEnabled = controller.CanBuyTurn;
            CheckTurnZeroHint();
        }

        /// <summary>
        /// Write-only. The value only enables or disables the claim button, while CheckGameMask
        /// recomputes every mask from the controller.
        /// </summary>
        private bool IsInGame
        {
            set
            {
                claimBtn.isEnabled = value;

                CheckGameMask();
            }
        }

        /// <summary>
        /// Has two display modes. While a turn is regenerating, the label shows the turns left and
        /// MAX_FREE_TURN minus FreeTurnLeft, so a maximum of 5 with 2 left shows 3. Otherwise it
        /// shows the turns left alone.
        /// </summary>
        private void UpdateTurnLeft()
        {
            if (controller.WillTurnResume)
            {
                turnNoFullLab.text = Data.getArString("MemoryGame.TextMatchTurnGetNew", new KArray(
                    "[1eff00]" + controller.TurnLeft + "[-]",
                    "[1eff00]" + (controller.MAX_FREE_TURN - controller.FreeTurnLeft) + "[-]"));
                NGUITools.SetActive(turnFullGo, false);
                NGUITools.SetActive(turnNoFullGo, true);

                // Fills the resume countdown at once instead of leaving it blank until the next
                // time update.
                NotifyGameTime(GameMainCS.unixtime());
            }
            else
            {
                turnFullLab.text = Data.getArString("MemoryGame.TextMatchTurnRemain1", new KArray(
                "[1eff00]" + controller.TurnLeft + "[-]"));
                NGUITools.SetActive(turnFullGo, true);
                NGUITools.SetActive(turnNoFullGo, false);
            }

            buyTurnBtn.isEnabled = controller.CanBuyTurn;
        }

        /// <summary>
        /// Shows the mask and the buy hint only when turns are at or below zero in a running game
        /// whose activity has not ended and whose cards are not all flipped. The hint pulses only
        /// if the buy button is enabled. Every other case hides both, so repeated calls simply
        /// re-sync the state.
        /// </summary>
        private void CheckTurnZeroHint()
        {
            if (controller.TurnLeft <= 0)
            {
                if (controller.IsInGame && !controller.IsActivityEnd && !controller.IsFlipAllCard)
                {
                    NGUITools.SetActive(turnZeroMaskGo, true);
                    PlayBuyTurnHint(buyTurnBtn.isEnabled);
                }
                else
                {
                    NGUITools.SetActive(turnZeroMaskGo, false);
                    PlayBuyTurnHint(false);
                }
            }
            else
            {
                NGUITools.SetActive(turnZeroMaskGo, false);
                PlayBuyTurnHint(false);
            }
        }

        /// <summary>
        /// Switches input for all of NGUI, not just this pane. The requests and coroutines below
        /// pair each false with a later true, and OnBackButton reads the cached value.
        /// </summary>
        private bool EnableUIInput
        {
            get
            {
                return mEnableInput;
            }
            set
            {
                mEnableInput = value;
                NGUIMediator.EnableNGUIInput(mEnableInput);
            }
        }

        /// <summary>
        /// Applies the per-game configuration from the controller: title, description, tower link
        /// text, buy price, remaining purchases, turns per purchase and the hero avatar.
        /// </summary>
        private void InitConfInfo()
        {
            InitMenuHeadInfo(NGUIMediator.GetLocalizedString(controller.GAME_TITLE_KEY));

            gameDescLab.text = NGUIMediator.GetLocalizedString(controller.GAME_DESC_KEY);

            switch (controller.SAGE_TOWER_SWITCH)
            {
                case CardFlipGameDataClass.SageTowerSwitch.sageTower:
                    {
                        NGUITools.SetActive(sageTowerLab.gameObject, true);
                        sageTowerLab.text = NGUIMediator.GetLocalizedString("MemoryGame.TextSageTowerLink");
                    }
                    break;
                case CardFlipGameDataClass.SageTowerSwitch.lakeTownTower:
                    {
                        NGUITools.SetActive(sageTowerLab.gameObject, true);
                        sageTowerLab.text = NGUIMediator.GetLocalizedString("MemoryGame.TextLaketownTowerLink");
                    }
                    break;
                // The none value and any unlisted value hide the tower link, so OnGotoSageTower
                // cannot be clicked for them.
                case CardFlipGameDataClass.SageTowerSwitch.none:
                default:
                    NGUITools.SetActive(sageTowerLab.gameObject, false);
                    break;
            }

            buyTurnCostLab.text = controller.BUY_TURN_PRICE.ToString();
            buyTurnLimitLab.text = Data.getArString("MemoryGame.ButtonBuyTurnLimit", new KArray((controller.BUY_TURN_TIME_LIMIT - controller.BOUGHT_TURN_TIME).ToString()));
            turnNumBuyOnceLab.text = Data.getArString("MemoryGame.ButtonBuyOneTurn", new KArray(controller.TURN_NUM_BUY_ONCE.ToString()));

            // The hero texture is used only if the hero type is in the store map and the texture
            // loads; if either check fails, the default sprite is shown. Position and size come
            // from per-hero tables indexed by HERO_TYPE.
            bool showDefaultAvatar = true;
            if (WheelUVStore.heroTypes.ContainsKey(controller.HERO_TYPE))
            {
                string id = WheelUVStore.heroTypes[controller.HERO_TYPE];

                Texture2D tex = TextureMgrCS.instance().LoadTextureByOTA(id);
                if (tex != null)
                {
                    avatarTex.enabled = true;
                    avatarTex.mainTexture = tex;
                    avatarTex.transform.localPosition = CardFlipGameDataClass.HERO_POS[controller.HERO_TYPE];

                    Vector2 texSize = CardFlipGameDataClass.HERO_TEX_SIZE[controller.HERO_TYPE];
                    avatarTex.SetDimensions((int)texSize.x, (int)texSize.y);
                    avatarSp.enabled = false;

                    showDefaultAvatar = false;
                }
            }
            if (showDefaultAvatar)
            {
                avatarSp.enabled = true;
                avatarTex.enabled = false;
            }
        }

        /// <summary>
        /// Redraws everything in this order: configuration, time title, masks, turn display,
        /// counters and finally the board. All cards are covered first. Face-up positions from the
        /// board cache are then turned up and drawn matched, except the current turn's first pick.
        /// Positions above 16 or without a cached symbol are skipped.
        /// </summary>
        private void InitGame()
        {
            InitConfInfo();

            IsActivityEnd = controller.IsActivityEnd;
            NotifyGameTime(GameMainCS.unixtime());
            IsInGame = controller.IsInGame;

            UpdateTurnLeft();

            InitMatchInfo();

            CoverAllCards();
            var faceUpPoses = controller.FaceUpPosesEnum;
            while (faceUpPoses.MoveNext())
            {
                int pos = faceUpPoses.Current;
                if (pos <= mFlipCards.Length)
                {
                    int sym;
                    if (controller.TryGetBoardCache(pos, out sym))
                    {
                        mFlipCards[pos - 1].InitFaceUped(pos, sym,
                            controller.GetSymbolOrder(sym),
                            pos != controller.CurTurn1FlipPos);
                    }
                }
            }

            // Outside a game, LastGameUnMatch is read as alternating position and symbol values,
            // and each card is shown face up but unmatched. For example, 3, 7, 9, 2 turns up
            // position 3 with symbol 7 and position 9 with symbol 2.
            if (!controller.IsInGame)
            {
                var unmatched = controller.LastGameUnMatch;

                // -1 means no position is pending, so the next value read is taken as a position.
                int pos = -1;
                while (unmatched.MoveNext())
                {
                    if (CardFlipGameDataClass.IsPosValid(pos))
                    {
                        mFlipCards[pos - 1].InitFaceUped(pos, unmatched.Current, controller.GetSymbolOrder(unmatched.Current), false);
                        pos = -1;
                    }
                    else
                    {
                        pos = unmatched.Current;
                    }
                }
            }
        }

        /// <summary>
        /// Makes matchInfoGo hold exactly SymbolTypeNum rows, then binds the rows in order to the
        /// symbols from allSymbolEnum, giving each its click handler and its count for the current
        /// game.
        /// </summary>
        private void InitMatchInfo()
        {
            int childCnt = matchInfoGo.transform.childCount;
            int symCnt = controller.SymbolTypeNum;
            if (childCnt < symCnt)
            {
                // New rows continue the numbering; with 3 existing rows and 5 symbols, matchSym4
                // and matchSym5 are added.
                for (int i = childCnt; i < symCnt; i++)
                {
                    GameObject matchSymGo = NGUITools.AddChild(matchInfoGo, matchInfoPrefab);
                    matchSymGo.name = "matchSym" + (i + 1);
                }
            }
            else if (childCnt > symCnt)
            {
                // Removes rows from the end. Each one is unparented before Destroy because Destroy
                // takes effect only at the end of the frame, and the GetChild calls below would
                // otherwise still see it.
                for (int i = childCnt - 1; i >= symCnt; i--)
                {
                    GameObject go = matchInfoGo.transform.GetChild(i).gameObject;
                    go.transform.parent = null;
                    UnityEngine.Object.Destroy(go);
                }
            }

            mSym2MatchCom.Clear();
            var symbols = controller.allSymbolEnum;
            int index = 0;
            while (symbols.MoveNext())
            {
                Transform tr = matchInfoGo.transform.GetChild(index);
                ItemMatchInfo com = tr.GetComponent<ItemMatchInfo>();
                com.Init(symbols.Current, controller.GetSymbolOrder(symbols.Current), 0, Color.white);
                mSym2MatchCom.Add(symbols.Current, com);

                com.onClick = OnSymbolDetail;

                SetMatchedNum(symbols.Current, controller.GetCurGameMatchNum(symbols.Current));
                index++;
            }

            matchInfoGrid.Reposition();
        }

        /// <summary>
        /// Does nothing for a symbol that has no row.
        /// </summary>
        private void SetMatchedNum(int symbol, int num)
        {
            ItemMatchInfo com;
            if (mSym2MatchCom.TryGetValue(symbol, out com))
            {
                com.SetNum(num);
            }
        }

        /// <summary>
        /// Resets every card face down without animation.
        /// </summary>
        private void CoverAllCards()
        {
            for (int i = 0; i < mFlipCards.Length; i++)
            {
                mFlipCards[i].InitCovered(i + 1);
            }
        }

        /// <summary>
        /// After each wait in these coroutines, this == null uses Unity's overloaded equality to
        /// detect a destroyed pane and stop before touching its objects.
        /// </summary>
        private IEnumerator TurnAddAni()
        {
            NGUITools.SetActive(turnAddPar, true);
            yield return new WaitForSeconds(1.5f);
            if (this == null)
            {
                yield break;
            }
            NGUITools.SetActive(turnAddPar, false);
        }

        /// <summary>
        /// Turns one card face down with the evert animation and waits 0.6 s. When haveBlockInput
        /// is true the caller already controls input; otherwise input is blocked for the duration.
        /// </summary>
        private IEnumerator FlipCardCovered(int pos, bool haveBlockInput)
        {
            if (CardFlipGameDataClass.IsPosValid(pos))
            {
                if (!haveBlockInput)
                {
                    EnableUIInput = false;
                }

                mFlipCards[pos - 1].InitCovered(pos);
                mFlipCards[pos - 1].PlayEvertAni(false);
                yield return new WaitForSeconds(0.6f);
                if (this == null)
                {
                    yield break;
                }

                if (!haveBlockInput)
                {
                    EnableUIInput = true;
                }
            }
        }

        /// <summary>
        /// The hold effect is shared by press feedback and pending flip requests, so only one card
        /// shows it at a time.
        /// </summary>
        private GameObject CardHoldParGo
        {
            get
            {
                if (mCardHoldParGo == null)
                {
                    mCardHoldParGo = NGUITools.AddChild(cardParParentGo, cardHoldParPrefab);
                }
                return mCardHoldParGo;
            }
        }

        private GameObject CardEvertGo1
        {
            get
            {
                if (mCardEvertGo1 == null)
                {
                    mCardEvertGo1 = NGUITools.AddChild(cardParParentGo, cardEvertParPrefab);
                }
                return mCardEvertGo1;
            }
        }

        private GameObject CardEvertGo2
        {
            get
            {
                if (mCardEvertGo2 == null)
                {
                    mCardEvertGo2 = NGUITools.AddChild(cardParParentGo, cardEvertParPrefab);
                }
                return mCardEvertGo2;
            }
        }

        private GameObject CardMatchParGo1
        {
            get
            {
                if (mCardMatchParGo1 == null)
                {
                    mCardMatchParGo1 = NGUITools.AddChild(cardParParentGo, cardMatchParPrefab);
                }
                return mCardMatchParGo1;
            }
        }

        private GameObject CardMatchParGo2
        {
            get
            {
                if (mCardMatchParGo2 == null)
                {
                    mCardMatchParGo2 = NGUITools.AddChild(cardParParentGo, cardMatchParPrefab);
                }
                return mCardMatchParGo2;
            }
        }

        private GameObject AddMatchParGo
        {
            get
            {
                if (mAddMatchParGo == null)
                {
                    mAddMatchParGo = NGUITools.AddChild(cardParParentGo, addMatchParPrefab);
                }
                return mAddMatchParGo;
            }
        }

        /// <summary>
        /// Plays the flip sound for any valid position but animates only a card that is still
        /// covered. It draws the card's face, places the first or second evert effect on it and
        /// plays the animation. Input comes back after 0.2 s and the effect hides 0.5 s later, 0.7
        /// s in total. A card that is already face up is left as it is.
        /// </summary>
        private IEnumerator FlipCardFaceUp(bool isFirstCard, int pos, int symbol, bool isMatched, bool haveBlockInput)
        {
            if (CardFlipGameDataClass.IsPosValid(pos))
            {
                SoundMgr.instance().PlayEffect("selsaren_minigame_flip", false);

                if (mFlipCards[pos - 1].IsCovered)
                {
                    if (!haveBlockInput)
                    {
                        EnableUIInput = false;
                    }

                    mFlipCards[pos - 1].InitFaceUped(pos, symbol, controller.GetSymbolOrder(symbol), isMatched);

                    GameObject evertPar = isFirstCard ? CardEvertGo1 : CardEvertGo2;
                    evertPar.transform.localPosition = mFlipCards[pos - 1].transform.localPosition;
                    NGUITools.SetActive(evertPar, true);

                    mFlipCards[pos - 1].PlayEvertAni(true);
                    yield return new WaitForSeconds(0.2f);

                    if (!haveBlockInput)
                    {
                        EnableUIInput = true;
                    }

                    yield return new WaitForSeconds(0.5f);
                    if (this == null)
                    {
                        yield break;
                    }
                    NGUITools.SetActive(evertPar, false);
                }
            }
        }

        /// <summary>
        /// Resolves a pair with input blocked, after first waiting for the second card's flip. On a
        /// match, the effects play for 1 s and then input returns while the trails fly. The counter
        /// updates 0.4 s after the add effect appears, and the cards are redrawn as matched 1 s
        /// later. On a mismatch, both cards shake and then both flip down.
        /// </summary>
        private IEnumerator FlipSecondCardAni(int firstPos, int secondPos, int secondSym, bool isMatch)
        {
            EnableUIInput = false;

            yield return CoHelper.Instance.StartCo(FlipCardFaceUp(false, secondPos, secondSym, false, true));

            if (isMatch)
            {
                // The first card may have been turned down by the scan in NotifyCardFlip, so it is
                // shown again; on a match its symbol equals the second card's.
                if (mFlipCards[firstPos - 1].IsCovered)
                {
                    mFlipCards[firstPos - 1].InitFaceUped(firstPos, secondSym, controller.GetSymbolOrder(secondSym), false);
                }

                mFlipCards[firstPos - 1].IsMatched = mFlipCards[secondPos - 1].IsMatched = true;

                SoundMgr.instance().PlayEffect("selsaren_minigame_match_collect", false);

                // The count is read now but displayed only after the fly effect, so the number
                // changes as the effect arrives.
                int matchNum = controller.GetCurGameMatchNum(secondSym);

                CardMatchParGo1.transform.localPosition = mFlipCards[firstPos - 1].transform.localPosition;
                NGUITools.SetActive(CardMatchParGo1, true);

                CardMatchParGo2.transform.localPosition = mFlipCards[secondPos - 1].transform.localPosition;
                NGUITools.SetActive(CardMatchParGo2, true);

                yield return new WaitForSeconds(1f);
                EnableUIInput = true;

                yield return CoHelper.Instance.StartCo(MatchLightFlyEffect(firstPos, secondPos, secondSym));
                if (this == null)
                {
                    yield break;
                }

                AddMatchParGo.transform.position = mSym2MatchCom[secondSym].transform.position;
                NGUITools.SetActive(AddMatchParGo, true);

                yield return new WaitForSeconds(0.4f);

                SetMatchedNum(secondSym, matchNum);

                yield return new WaitForSeconds(1f);
                if (this == null)
                {
                    yield break;
                }

                NGUITools.SetActive(AddMatchParGo, false);
                NGUITools.SetActive(CardMatchParGo1, false);
                NGUITools.SetActive(CardMatchParGo2, false);

                mFlipCards[firstPos - 1].InitFaceUped(firstPos, secondSym, controller.GetSymbolOrder(secondSym), true);
                mFlipCards[secondPos - 1].InitFaceUped(secondPos, secondSym, controller.GetSymbolOrder(secondSym), true);

                CheckAutoClaim();
                CheckTurnZeroHint();
            }
            else
            {
                if (mFlipCards[firstPos - 1].IsCovered)
                {
                    int firstSym;
                    // Without a cached symbol, the first card is drawn with -1.
                    if (!controller.TryGetBoardCache(firstPos, out firstSym))
                    {
                        firstSym = -1;
                    }

                    mFlipCards[firstPos - 1].InitFaceUped(firstPos, firstSym,
                        controller.GetSymbolOrder(secondSym), false);
                }

                SoundMgr.instance().PlayEffect("selsaren_minigame_fail", false);
                mFlipCards[firstPos - 1].PlayNotMatchAni();
                mFlipCards[secondPos - 1].PlayNotMatchAni();

                yield return new WaitForSeconds(0.5f);
                // Both cards flip down together; only the second flip is awaited, and both take
                // the same 0.6 s.
                CoHelper.Instance.StartCo(FlipCardCovered(firstPos, true));
                yield return CoHelper.Instance.StartCo(FlipCardCovered(secondPos, true));
                if (this == null)
                {
                    yield break;
                }
                EnableUIInput = true;
                CheckTurnZeroHint();
            }
        }

        /// <summary>
        /// Reveals a still-covered card during a claim without marking it matched, and finishes
        /// when the card's own reveal animation finishes.
        /// </summary>
        private IEnumerator ShowUnflipCard(int pos, int symbol)
        {
            if (CardFlipGameDataClass.IsPosValid(pos) && mFlipCards[pos - 1].IsCovered)
            {
                mFlipCards[pos - 1].InitFaceUped(pos, symbol, controller.GetSymbolOrder(symbol), false);
                yield return CoHelper.Instance.StartCo(mFlipCards[pos - 1].ShowUnflipAni());
            }
        }

        /// <summary>
        /// Builds four curve points: the start, a point a third of the way along in y, a point a
        /// third short of the end, and the end. The two middle points get a random x offset of up
        /// to 0.2 either way. For example, a start y of 0 and an end y of 3 give y values 0, 1, 2
        /// and 3.
        /// </summary>
        private Vector3[] MatchTrailWayPoint(Vector3 startPos, Vector3 endPos)
        {
            Vector3[] wayPoint = new Vector3[4];
            wayPoint[0] = startPos;

            float yOffset = (endPos.y - startPos.y) / 3;

            float x = UnityEngine.Random.Range(startPos.x - 0.2f, startPos.x + 0.2f);
            float y = startPos.y + yOffset;
            wayPoint[1] = new Vector3(x, y, startPos.z);

            x = UnityEngine.Random.Range(endPos.x - 0.2f, endPos.x + 0.2f);
            y = endPos.y - yOffset;
            wayPoint[2] = new Vector3(x, y, endPos.z);

            wayPoint[3] = endPos;

            return wayPoint;
        }

        /// <summary>
        /// Tints both trails with the colour for the symbol's order, where order 1 uses index 0. It
        /// launches both curves toward the symbol's counter row and waits only for the travel time,
        /// leaving the disappear wait to CurveMoveAnimation.
        /// </summary>
        private IEnumerator MatchLightFlyEffect(int firstPos, int secondPos, int symbol)
        {
            float duration = 0.5f;
            float dispearWait = 0.5f;

            Color col = CardFlipGameDataClass.MATCH_FLY_COLOR[controller.GetSymbolOrder(symbol) - 1];
            // Reading Renderer.material gives each renderer its own material instance, so the tint
            // leaves the shared asset unchanged.
            Material par1Mat = matchFlyParGo1.GetComponent<ParticleSystemRenderer>().material;
            Material par2Mat = matchFlyParGo2.GetComponent<ParticleSystemRenderer>().material;

            if (par1Mat.HasProperty("_TintColor"))
            {
                par1Mat.SetColor("_TintColor", col);
            }
            if (par2Mat.HasProperty("_TintColor"))
            {
                par2Mat.SetColor("_TintColor", col);
            }

            CurveMoveAnimation.Play(matchFlyParGo1,
                MatchTrailWayPoint(mFlipCards[firstPos - 1].transform.position, mSym2MatchCom[symbol].transform.position),
                duration, dispearWait);

            CurveMoveAnimation.Play(matchFlyParGo2,
                MatchTrailWayPoint(mFlipCards[secondPos - 1].transform.position, mSym2MatchCom[symbol].transform.position),
                duration, dispearWait);

            yield return new WaitForSeconds(duration);
        }

        /// <summary>
        /// While a request is pending, this shows the hold effect on the card and blocks input. The
        /// false branch hides the effect and restores input whichever card it was on.
        /// </summary>
        private void OnRequestingCardSym(int cardPos, bool requesting)
        {
            if (requesting)
            {
                CardHoldParGo.transform.localPosition = mFlipCards[cardPos - 1].transform.localPosition;
                NGUITools.SetActive(CardHoldParGo, true);
                EnableUIInput = false;
            }
            else
            {
                NGUITools.SetActive(CardHoldParGo, false);
                EnableUIInput = true;
            }
        }

        /// <summary>
        /// Press feedback only; unlike OnRequestingCardSym, it leaves input alone.
        /// </summary>
        private void OnPressCard(int cardPos, bool isPressed)
        {
            if (isPressed)
            {
                CardHoldParGo.transform.localPosition = mFlipCards[cardPos - 1].transform.localPosition;
                NGUITools.SetActive(CardHoldParGo, true);
            }
            else
            {
                NGUITools.SetActive(CardHoldParGo, false);
            }
        }

        /// <summary>
        /// unflipCards holds position and symbol pairs, so i steps by 2 and the list is expected to
        /// have an even count. Each still-covered card starts its reveal 0.1 s after the previous
        /// one without waiting for it to finish. A non-empty list adds a 1 s pause. The game is
        /// then marked over, input is restored and the result pane is pushed with the claim data.
        /// </summary>
        private IEnumerator ClaimSymbolAni(CardFlipGameDataClass.ClaimSymbolsRet ret)
        {
            EnableUIInput = false;

            int i = 0;
            while (i < ret.unflipCards.Count)
            {
                int pos = ret.unflipCards[i];
                int symbol = ret.unflipCards[i + 1];
                if (mFlipCards[pos - 1].IsCovered)
                {
                    CoHelper.Instance.StartCo(ShowUnflipCard(pos, symbol));
                    yield return new WaitForSeconds(0.1f);
                }

                i += 2;
            }

            if (ret.unflipCards.Count > 0)
            {
                yield return new WaitForSeconds(1f);
            }

            IsInGame = false;

            EnableUIInput = true;

            CardFlipGameDataClass.PaneInitData popMenuData = new CardFlipGameDataClass.PaneInitData();
            popMenuData.controller = controller;
            popMenuData.data = ret;
            MenuMgrCS.getInstance().PushNGUIMenuPane(NGUIMenuPaneName.SymbolClaimRetPane, popMenuData);
        }

        /// <summary>
        /// Registers before the init request so the controller's Notify callbacks reach this pane.
        /// </summary>
        public override void Show() {
            controller.RegistView(this);
            base.Show();
            ReqGameInit();
        }

        /// <summary>
        /// Each hide or clean path unregisters so the controller no longer calls back into a hidden
        /// pane.
        /// </summary>
        public override void Hide()
        {
            controller.UnRegistView(this);
            base.Hide();
        }

        public override void HideImmediately()
        {
            controller.UnRegistView(this);

            base.HideImmediately();
        }

        public override void HideAndClean()
        {
            controller.UnRegistView(this);

            base.HideAndClean();
        }

        public override void CleanImmediately()
        {
            controller.UnRegistView(this);
            base.CleanImmediately();
        }

        /// <summary>
        /// Created once at the buy button's world position and rotated 90 degrees about x.
        /// </summary>
        private GameObject BuyTurnHintGo
        {
            get
            {
                if (mBuyTurnHintGo == null)
                {
                    mBuyTurnHintGo = NGUITools.AddChild(parParentGo, btnHintPrefab);
                    mBuyTurnHintGo.transform.position = buyTurnBtn.transform.position;
                    mBuyTurnHintGo.transform.localRotation = Quaternion.Euler(new Vector3(90, 0, 0));
                }

                return mBuyTurnHintGo;
            }
        }

        /// <summary>
        /// Always stops the loop and hides the hint first, so a true argument restarts a single
        /// loop instead of running two. The loop is started by name because StopCoroutine with a
        /// string stops only coroutines started by that name.
        /// </summary>
        private void PlayBuyTurnHint(bool enAble)
        {
            StopCoroutine("DoPlayBuyTurnHint");

            NGUITools.SetActive(BuyTurnHintGo, false);
            if (enAble)
            {
                StartCoroutine("DoPlayBuyTurnHint");
            }
        }

        /// <summary>
        /// Repeats until stopped or destroyed: the hint stays hidden for 0.1 s and then shows for 2
        /// s.
        /// </summary>
        private IEnumerator DoPlayBuyTurnHint()
        {
            while (true)
            {
                yield return new WaitForSeconds(0.1f);

                NGUITools.SetActive(BuyTurnHintGo, true);
                yield return new WaitForSeconds(2f);
                if (this == null)
                {
                    yield break;
                }
                NGUITools.SetActive(BuyTurnHintGo, false);
            }
        }

        /// <summary>
        /// Puts the pane into a blank state before any data arrives: empty texts, a hidden main
        /// pane, an ended activity and no running game. It then builds the 16 cards and wires tap
        /// and press handlers to each one.
        /// </summary>
        protected override void AwakeInit()
        {
            base.AwakeInit();

            InitMenuHeadInfo(string.Empty);
            gameDescLab.text = string.Empty;

            NGUITools.SetActiveSelf(mainPaneGo, false);

            NGUITools.SetActive(sageTowerLab.gameObject, false);

            UpdateTurnLeft();
            IsActivityEnd = true;
            IsInGame = false;

            NotifyGameTime(GameMainCS.unixtime());

            for (int i = 1; i <= 16; i++)
            {
                GameObject go = NGUITools.AddChild(cardsGridGo, flipCardPrefab);
                go.name = "FlipCard" + i;
                mFlipCards[i - 1] = go.GetComponent<ItemFlipCard>();
                mFlipCards[i - 1].InitCovered(i);
                mFlipCards[i - 1].onFlipAction = ReqFlipCard;
                mFlipCards[i - 1].onPressAction = OnPressCard;
            }
        }

        /// <summary>
        /// Replaces each button's onClick list with a single handler. The tower label gets a
        /// UIEventListener click handler instead.
        /// </summary>
        public override void Init()
        {
            base.Init();

            helpBtn.onClick = new List<EventDelegate>() { new EventDelegate(OnHelpBtn) };
            openNewGameBtn.onClick = new List<EventDelegate>() { new EventDelegate(ReqOpenNewGame) };
            buyTurnBtn.onClick = new List<EventDelegate>() { new EventDelegate(ReqBuyTurns) };
            claimBtn.onClick = new List<EventDelegate>() { new EventDelegate(ReqClaimSymbols) };

            UIEventListener.Get(sageTowerLab.gameObject).onClick = delegate(GameObject go)
            {
                OnGotoSageTower();
            };
        }

        /// <summary>
        /// Returns the inverse of EnableUIInput: true while a request or animation has input
        /// switched off.
        /// </summary>
        public override bool OnBackButton()
        {
            return !EnableUIInput;
        }

    }
}
