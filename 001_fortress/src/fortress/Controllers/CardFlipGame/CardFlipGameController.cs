/*
 * Runs the client side of a card-matching mini-game: it fetches game state from a network
 * requester, keeps it in a CardFlipGameModel, and pushes every change to registered
 * ICardFlipGameView objects. Each public Req method sends a request, and its matching On callback
 * updates the model and then notifies the views. OnReqGameInit rebuilds the model from server
 * data, and both a failed flip and a claim whose counts disagree with the local model call
 * ReqGameInit again. A game-time tick marks the end of the activity once and refills free turns.
 * In debug mode a fake requester takes the place of the network implementation, and fixed end
 * times are used.
 */
using fortress.Controllers.Common;
using fortress.DataClasses;
using fortress.DataClasses.CardFlipGame;
using fortress.Models.CardFlipGame;
using fortress.Views.CardFlipGame;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace fortress.Controllers.CardFlipGame {
    /// <summary>
    /// Every public property reads or writes the shared mModel, so views see the same state the
    /// callbacks update. The private setters mean only this controller changes that state.
    /// </summary>
    public class CardFlipGameController : DebugAbleController, IGameTimeUpdate
    {
        // WebAPI requestor
        private ICardFlipGameNetRequest mNetRequester = null;

        // Game related data
        private CardFlipGameModel mModel = new CardFlipGameModel();

        // view connected
        private List<ICardFlipGameView> mViews = new List<ICardFlipGameView>();

        // Constructor
        public CardFlipGameController() {
        }

        /// <summary>
        /// Drops the cached requester so that the next NetRequester access picks the fake or the
        /// real implementation to match the new debug flag.
        /// </summary>
        public override void OnDebugEnable(bool isDebug) {
            base.OnDebugEnable(isDebug);
            mNetRequester = null;
        }

        /// <summary>
        /// Registers for game-time ticks first and then sets the activity and exchange end times.
        /// If the game seed is null, both end times keep whatever the model already held.
        /// </summary>
        protected override void AwakeInit()
        {
            RegistGameTimeUp();

            if (!mIsDebug)
            {
                HashObject gameSeed = SingletonMonoBehaviour<GUICommon>.Instance.GetGameSeed ();
                if (gameSeed != null)
                {
                    // A missing or empty "memoryGame" entry sets both end times to 0, so the
                    // activity counts as already ended.
                    if (gameSeed["memoryGame"] != null && !gameSeed["memoryGame"].IsEmpty)
                    {
                        ActivityEndTime = Global.INT64(gameSeed["memoryGame"]["endTime"]);
                        ExchangeEndTime = Global.INT64(gameSeed["memoryGame"]["clearTime"]);
                    }
                    else
                    {
                        ActivityEndTime = ExchangeEndTime = 0;
                    }
                }
            }
            else
            {
                // Debug mode puts the activity end shortly after the current system time and the
                // exchange end much later, so both phases can be reached in one session.
                ActivityEndTime = GameMainCS.unixTimeFromSystem() + 100;
                ExchangeEndTime = GameMainCS.unixTimeFromSystem() + 2000;
            }

            // Computed once at startup. After this, OnUpdateGameTime only ever changes it from
            // false to true.
            IsActivityEnd = (GameMainCS.unixtime() >= ActivityEndTime);
            
            // Ticks is a long, and the cast to int keeps only its low 32 bits as the seed.
            UnityEngine.Random.seed = (int)System.DateTime.Now.Ticks;
        }

        /// <summary>
        /// Removes any registration made earlier, including the one from AwakeInit, before adding
        /// it again, so repeated enable cycles don't stack tick callbacks.
        /// </summary>
        void OnEnable()
        {
            UnRegistGameTimeUp();
            RegistGameTimeUp();
        }

        void OnDisable()
        {
            UnRegistGameTimeUp();
        }

        #region Game Static Info, Inited once
        public int GAME_ID { get { return mModel.GAME_ID; } private set { mModel.GAME_ID = value; } }
        public int MAX_FREE_TURN { get { return mModel.MAX_FREE_TURN; } private set { mModel.MAX_FREE_TURN = value; } }
        public int TURN_REFILL_INTERVAL { get { return mModel.TURN_REFILL_INTERVAL; } private set { mModel.TURN_REFILL_INTERVAL = value; } }
        public int BUY_TURN_TIME_LIMIT { get { return mModel.BUY_TURN_TIME_LIMIT; } private set { mModel.BUY_TURN_TIME_LIMIT = value; } }
        public int BOUGHT_TURN_TIME { get { return mModel.boughtTimes; } }
        public int TURN_NUM_BUY_ONCE { get { return mModel.TURN_NUM_BUY_ONCE; } private set { mModel.TURN_NUM_BUY_ONCE = value; } }
        public int BUY_TURN_PRICE { get { return mModel.BUY_TURN_PRICE; } private set { mModel.BUY_TURN_PRICE = value; } }

        /// <summary>
        /// Both this and SymbolTypeNum return the count of distinct symbols, since OnReqGameInit
        /// adds each symbol only once.
        /// </summary>
        public int AllSymbolCnt { get { return mModel.ALL_SYMBOLS.Count; } }
        public List<int>.Enumerator allSymbolEnum { get { return mModel.ALL_SYMBOLS.GetEnumerator(); } }
        public int SymbolTypeNum { get { return mModel.ALL_SYMBOLS.Count; } }

        public CardFlipGameDataClass.SageTowerSwitch SAGE_TOWER_SWITCH { get { return mModel.SAGE_TOWER_SWITCH; } private set { mModel.SAGE_TOWER_SWITCH = value; } }
        public int HERO_TYPE { get { return mModel.HERO_TYPE; } private set { mModel.HERO_TYPE = value; } }
        
        public string GAME_TITLE_KEY { get { return mModel.GAME_TITLE_KEY; } private set { mModel.GAME_TITLE_KEY = value; } }
        public string GAME_DESC_KEY { get { return mModel.GAME_DESC_KEY; } private set { mModel.GAME_DESC_KEY = value; } }

        public long ActivityEndTime { get { return mModel.activityEndTime; } private set { mModel.activityEndTime = value; } }
        public bool IsActivityEnd { get { return mModel.isActivityEnd; } private set { mModel.isActivityEnd = value; } }
        public long ExchangeEndTime { get { return mModel.exchangeEndTime; } private set { mModel.exchangeEndTime = value; } }

        /// <summary>
        /// Returns the order stored by AddSym2Order, which is the 1-based index of the symbol's
        /// first occurrence in the server's symbol list.
        /// </summary>
        public int GetSymbolOrder(int symbol) { return mModel.GetSymOrder(symbol); }
        #endregion

        #region Game Data about to anchors
        // Game state indicator
        public bool IsInGame { get { return mModel.isInGame; } private set { mModel.isInGame = value; } }

        //  Result of last game for completion animation
        public List<int>.Enumerator LastGameUnMatch { get { return mModel.lastGameUnMatch.GetEnumerator(); } }
        #endregion

        #region Game live 
        /// <summary>
        /// Free and paid turns are tracked separately. A consumed turn takes from the free count
        /// first; see OnReqFlipCard.
        /// </summary>
        public int TurnLeft { get { return PayTurnLeft + FreeTurnLeft; } }
        public int PayTurnLeft { get { return mModel.payTurnLeft; } private set { mModel.payTurnLeft = value; } }
        public int FreeTurnLeft { get { return mModel.freeTurnLeft; } private set { mModel.freeTurnLeft = value; } }
        public long TurnResumeTime { get { return mModel.turnResumeTime; } private set { mModel.turnResumeTime = value; } }

        // For comparing & setting symbols to "flip"
        public int CurTurn1FlipPos { get { return mModel.curTurn1FlipPos; } private set { mModel.curTurn1FlipPos = value; } }
        public int CurTurn2FlipPos { get { return mModel.curTurn2FlipPos; } private set { mModel.curTurn2FlipPos = value; } }

        /// <summary>
        /// A board with 16 face-up positions is fully flipped, and CanBuyTurn uses the same limit.
        /// </summary>
        public bool IsFlipAllCard { get { return IsInGame && mModel.faceUpPoses.Count >= 16; } }
        public bool CantFlipCard {
            get {
                // Flipping is blocked only when no first card is waiting for its pair and both
                // turn counters are used up. A pending first flip can always be completed, because
                // the turn is charged only on the second card.
                return !CardFlipGameDataClass.IsPosValid(CurTurn1FlipPos) && PayTurnLeft <= 0 && FreeTurnLeft <= 0;
            }
        }
        #endregion

        #region Game flow control

        /// <summary>
        /// True while free turns are below the maximum and the activity is still running, which are
        /// the same conditions CheckTurnResume needs to refill.
        /// </summary>
        public bool WillTurnResume { get { return mModel.freeTurnLeft < mModel.MAX_FREE_TURN && !IsActivityEnd; } }
        /// <summary>
        /// Buying requires all of the following: the purchase limit is not reached, a game is in
        /// progress, the activity is still running, no turns are left, and the board is not fully
        /// flipped.
        /// </summary>
        public bool CanBuyTurn { get { return mModel.boughtTimes < BUY_TURN_TIME_LIMIT && IsInGame && !IsActivityEnd && TurnLeft <= 0 && mModel.faceUpPoses.Count < 16; } }
        public int GetCurGameMatchNum(int symbol) { return mModel.GetCurGameMatchNum(symbol); }
        public int GetTotalMatchNum(int symbol) { return mModel.GetTotalMatchNum(symbol); }

        public List<int>.Enumerator FaceUpPosesEnum { get { return mModel.faceUpPoses.GetEnumerator(); } }
        public bool TryGetBoardCache(int pos, out int symbol) { return mModel.TryGetBoardCache(pos, out symbol); }


        /// <summary>
        /// Has a side effect: the first call for a new GAME_ID stores it in PlayerPrefs, so the
        /// tutorial shows once per game id. Calling it before OnReqGameInit sets GAME_ID compares
        /// against the model's default value.
        /// </summary>
        public bool IsShowTutorial()
        {
            int oldId = PlayerPrefs.GetInt("CardFlipGameId", -1);
            if (GAME_ID != oldId) {
                PlayerPrefs.SetInt("CardFlipGameId", GAME_ID);
                return true;
            }
            return false;
        }
        #endregion

        #region Service operator
        // Check whether to resume free turn over time
        bool CheckTurnResume(long gameTime) {
            // The refill is all at once, not one turn per interval. Once gameTime reaches
            // TurnResumeTime, free turns jump straight to MAX_FREE_TURN, but only before
            // ActivityEndTime.
            if (FreeTurnLeft < MAX_FREE_TURN && gameTime >= TurnResumeTime && gameTime < ActivityEndTime) {
                FreeTurnLeft = MAX_FREE_TURN;
                return true;
            }
            return false;
        }

        void ClearGameData() {
            mModel.ClearGameData();
        }
        #endregion

        #region Game details control
        // Get the requestor instance on request
        ICardFlipGameNetRequest NetRequester {
            get {
                // In debug mode the fake singleton is used. Otherwise the implementation type is
                // looked up by name in the UnityScript assembly and created by reflection. If that
                // type cannot be found, this returns null, and every Req method that calls through
                // it depends on it.
                if (mNetRequester == null && mIsDebug) {
                    mNetRequester = CardFlipGameFakeNetRequest.Instance;
                }
                if (mNetRequester == null) {
                    Type instanceType = Global.GetType("Assembly-UnityScript.CardFlipGameNetReqImpl");
                    if (instanceType != null) {
                        object instance = System.Activator.CreateInstance(instanceType);
                        if (instance != null) {
                            mNetRequester = (ICardFlipGameNetRequest)instance;
                        }
                    }
                }
                return mNetRequester;
            }
        }

        // 获得游戏信息
        public void ReqGameInit() {
            // The result arrives in OnReqGameInit, which replaces the whole model state.
            NetRequester.ReqGameInit(OnReqGameInit);
        }

        void OnReqGameInit(CardFlipGameDataClass.CardGameInit data)
        {
            // Stops callbacks that arrive after this component has been destroyed, which Unity
            // reports as equal to null, from touching the model or the views.
            if (this == null) { return; }

            GAME_ID = data.gameId;
            SAGE_TOWER_SWITCH = (CardFlipGameDataClass.SageTowerSwitch)data.sageTowerSwitch;
            MAX_FREE_TURN = data.maxFreeTurn;
            TURN_REFILL_INTERVAL = data.turnRefillInterval;
            BUY_TURN_TIME_LIMIT = data.buyTurnTimeLimit;
            TURN_NUM_BUY_ONCE = data.turnNumBuyOnce;
            BUY_TURN_PRICE = data.buyTurnPrice;
            HERO_TYPE = data.heroType;
            GAME_TITLE_KEY = data.gameTitleKey;
            GAME_DESC_KEY = data.gameDescKey;

            // 符号序
            mModel.ALL_SYMBOLS.Clear();
            // Duplicate symbols are skipped, but the loop index still counts them. For example,
            // the list [4, 4, 6] gives symbol 4 order 1 and symbol 6 order 3.
            for (int i = 0; i < data.allSymbols.Count; i++)
            {
                if (!mModel.ALL_SYMBOLS.Contains(data.allSymbols[i]))
                {
                    mModel.ALL_SYMBOLS.Add(data.allSymbols[i]);
                    mModel.AddSym2Order(data.allSymbols[i], i + 1);
                }
            }

            // The per-game data is cleared before the server state is loaded, so nothing from an
            // earlier game or init survives.
            ClearGameData ();
            mModel.freeTurnLeft = data.leftFreeTurn;
            // The server sends the total turn count, and the paid part is derived from it. For
            // example, 5 turns in total with 3 free gives 2 paid.
            mModel.payTurnLeft = data.leftTurnNum - mModel.freeTurnLeft;
            mModel.turnResumeTime = data.turnResumeTime;
            mModel.isInGame = data.isInGame;
            mModel.boughtTimes = data.boughtTurnTime;
            mModel.lastGameUnMatch = data.lastGameUnMatch;

            // Keyed by symbol, this tracks whether one card of a pair has been seen, so matches
            // for the current game can be counted again from the flat card list.
            Dictionary<int, bool> findOdd = new Dictionary<int, bool> ();
            for (int i = 0; i < mModel.ALL_SYMBOLS.Count; i++) {
                findOdd.Add (mModel.ALL_SYMBOLS[i], false);
            }

            // Add matched sym
            {
                int pos1, pos2;
                // matchedCards is a flat list of (position, symbol) pairs, so pos2 here holds a
                // symbol. For example, [3, 7, 9, 7] caches 3→7 and 9→7, marks both positions
                // face-up, and the second 7 adds one match for symbol 7.
                for (int i = 0; i < data.matchedCards.Count; i += 2) {
                    pos1 = data.matchedCards[i]; pos2 = data.matchedCards[i + 1];
                    mModel.AddBoardCache(pos1, pos2);
                    mModel.faceUpPoses.Add(pos1);

                    if (findOdd.ContainsKey (pos2)) {
                        if (findOdd[pos2]) { // find two matched one
                            mModel.AddCurGameMatchNum(pos2, 1); findOdd [pos2] = false;
                        } else { // find one unmatched one
                            findOdd [pos2] = true;
                        }
                    }
                }
            }

            // A first card flipped without its pair survives the reload: its position becomes
            // CurTurn1FlipPos and it is cached and shown face-up.
            if (CardFlipGameDataClass.IsPosValid(data.firstFlipPos))
            {
                CurTurn1FlipPos = data.firstFlipPos;
                mModel.AddBoardCache(CurTurn1FlipPos, data.firstFlipSym);
                mModel.faceUpPoses.Add(CurTurn1FlipPos);
            }
            else
            {
                CurTurn1FlipPos = -1;
            }
            CurTurn2FlipPos = -1;

            // Total match num under this activity event
            for (int i = 0; i < data.totalMatchNum.Count; i += 2) {
                mModel.SetTotalMatchNum(data.totalMatchNum[i], data.totalMatchNum[i + 1]);
            }

            // Views are walked from the end so that removing a destroyed (null) view with RemoveAt
            // doesn't skip the next one. Every notify loop in this class follows the same pattern.
            for (int i = mViews.Count - 1; i >= 0; i--)
            {
                if (mViews[i] == null) {
                    mViews.RemoveAt(i);
                }
                else
                {
                    mViews[i].NotifyGameInit();
                }
            }
        }
        
        public void ReqFlipCard(int flipPos)
        {
            if (CantFlipCard)
            {
                return;
            }

            // A stored second position means the previous pair was not reset, so both positions
            // are cleared and this click starts a new pair.
            if (CurTurn2FlipPos != -1) {
                CurTurn1FlipPos = CurTurn2FlipPos = -1;
            }

            // With a first card waiting, a different position becomes the second card of the pair.
            // Clicking the waiting card again falls to the else branch and sends it again as a
            // first flip, with the second position set to -1.
            if (CurTurn1FlipPos != -1 && CurTurn1FlipPos != flipPos)
            {
                CurTurn2FlipPos = flipPos;
                _ReqFlipCard(CurTurn1FlipPos, CurTurn2FlipPos);
            }
            else
            {
                CurTurn1FlipPos = flipPos;
                _ReqFlipCard(CurTurn1FlipPos, CurTurn2FlipPos);
            }
        }

        // 翻牌（结果回调OnReqFlipCard）
        void _ReqFlipCard(int firstFlipPos, int secondFlipPos) {
            NetRequester.ReqFlipCard(firstFlipPos, secondFlipPos, OnReqFlipCard);
        }

        /// <summary>
        /// Runs the local position bookkeeping against the server result and then classifies the
        /// flip as a match, a mismatched pair, or a single first flip. Views are notified before
        /// the positions are reset, so they can still read CurTurn1FlipPos and CurTurn2FlipPos.
        /// </summary>
        void OnReqFlipCard(CardFlipGameDataClass.CardFlipRet ret)
        {
            if (this == null) { return; }

            int firstMatchSym = -1;

            // If flip operator invalid - not enough turn / GameState invalid
            if (!ret.suc)
            {
                // On failure the views receive -1 along with the failed result. The model is then
                // rebuilt through ReqGameInit instead of being patched here.
                for (int i = mViews.Count - 1; i >= 0; i--)
                {
                    if (mViews[i] == null) {
                        mViews.RemoveAt(i);
                    }
                    else
                    {
                        mViews[i].NotifyCardFlip(firstMatchSym, ret);
                    }
                }

                // If failed caused by game already ended / completed. Just refresh with new Init msg
                ReqGameInit();

                return;
            }

            // if first pos is valid, other wise not change
            if (CardFlipGameDataClass.IsPosValid(ret.firstPos))
            {
                // When the server reports a first position, the card flipped locally is moved into
                // the second slot, unless a second card is already set, and the server's position
                // becomes the first.
                if (!CardFlipGameDataClass.IsPosValid (CurTurn2FlipPos)) {
                    CurTurn2FlipPos = CurTurn1FlipPos;
                }
                CurTurn1FlipPos = ret.firstPos;
                mModel.AddBoardCache(CurTurn1FlipPos, ret.firstSym);
            }
            else if (ret.firstPos == -1 && CardFlipGameDataClass.IsPosValid (CurTurn2FlipPos))
            {
                CurTurn1FlipPos = CurTurn2FlipPos;
                CurTurn2FlipPos = -1;
            }

            bool consumeTurn = false;

            
            // Zero or a negative value leaves the stored resume time unchanged.
            if (ret.turnResumeTime > 0)
            {
                mModel.turnResumeTime = ret.turnResumeTime;
            }

            // If is a match
            if (ret.isMatched)
            {
                // firstMatchSym gets a position, not a symbol, in all three branches, and views
                // receive it unchanged.
                firstMatchSym = CurTurn2FlipPos;
                mModel.AddCurGameMatchNum(ret.symbol, 1);
                mModel.faceUpPoses.Add(CurTurn2FlipPos);
                mModel.AddBoardCache(CurTurn2FlipPos, ret.symbol);
                consumeTurn = true;
            }
            else if (CurTurn2FlipPos != -1)
            {
                firstMatchSym = CurTurn2FlipPos;
                mModel.AddBoardCache(CurTurn2FlipPos, ret.symbol);
                consumeTurn = true;
                mModel.faceUpPoses.Remove(CurTurn1FlipPos);
            }
            else
            {
                // A lone first flip is free. It stays face-up until its pair is resolved.
                firstMatchSym = CurTurn1FlipPos;
                mModel.faceUpPoses.Add(CurTurn1FlipPos);
                mModel.AddBoardCache(CurTurn1FlipPos, ret.symbol);
            }

            // Free turns are spent before paid ones. For example, with 1 free and 2 paid, the next
            // pair leaves 0 free and 2 paid, and the one after leaves 0 free and 1 paid.
            if (consumeTurn) {
                if (FreeTurnLeft > 0)
                    FreeTurnLeft --;
                else
                    PayTurnLeft --;
            }

            for (int i = mViews.Count - 1; i >= 0; i--)
            {
                if (mViews[i] == null) {
                    mViews.RemoveAt(i);
                }
                else
                {
                    mViews[i].NotifyCardFlip(firstMatchSym, ret);
                    if (consumeTurn) {
                        mViews[i].NotifyTurnChange(false);
                    }
                }
            }

            if (consumeTurn) {
                // Clearing both positions after a charged pair means the next ReqFlipCard starts a
                // fresh pair.
                CurTurn1FlipPos = CurTurn2FlipPos = -1;
            }
        }

        public void ReqOpenNewGame()
        {
            NetRequester.ReqOpenNewGame(OnReqOpenNewGame);
        }

        /// <summary>
        /// A refused request changes nothing. On success the board is cleared and the game is
        /// marked as started before the views redraw.
        /// </summary>
        void OnReqOpenNewGame(bool isOk)
        {
            if (this == null) { return; }
            if (!isOk) { return; }

            ClearGameData();
            IsInGame = true;

            for (int i = mViews.Count - 1; i >= 0; i--)
            {
                if (mViews[i] == null) {
                    mViews.RemoveAt(i);
                }
                else
                {
                    mViews[i].NotifyNewGameStart();
                }
            }
        }

        public void ReqBuyTurns()
        {
            // The gem check comes before CanBuyTurn, so a player short on gems is sent to the
            // payment menu even when buying would not be allowed. Debug mode skips the gem check.
            if (SELSARENPlayer.CurrentPlayer.Gems < BUY_TURN_PRICE && !mIsDebug)
            {
                MenuMgrCS.getInstance().PushPaymentMenu(1);
                return;
            }
            if (CanBuyTurn) {
                NetRequester.ReqBuyTurns(OnReqBuyTurns);
            }
        }

        void OnReqBuyTurns(CardFlipGameDataClass.BuyTurnNumRet ret)
        {
            if (this == null) { return; }

            // The local purchase counter goes up by one per callback, while both turn counts are
            // replaced with the server's values.
            mModel.boughtTimes++;
            mModel.payTurnLeft = ret.curPayTurn;
            mModel.freeTurnLeft = ret.curFreeTurn;

            if (!mIsDebug)
            {
                // Outside debug mode the server's currency balance overwrites the player's gem
                // count, so the local value follows the server after each purchase.
                SELSARENPlayer.CurrentPlayer.Gems = ret.curMithril;
            }

            for (int i = mViews.Count - 1; i >= 0; i--)
            {
                if (mViews[i] == null) {
                    mViews.RemoveAt(i);
                }
                else
                {
                    mViews[i].NotifyTurnChange(true);
                }
            }
        }

        public void ReqClaimSymbols ()
        {
            NetRequester.ReqClaimSymbols(OnReqClaimSymbols);
        }

        /// <summary>
        /// Ends the current game. The model is cleared and marked as not in game, and the views get
        /// the claim result. When the server's per-symbol match counts differ from the local ones,
        /// a full re-init follows the notification.
        /// </summary>
        void OnReqClaimSymbols(CardFlipGameDataClass.ClaimSymbolsRet ret)
        {
            if (this == null) { return; }

            // In case anything goes wrong
            bool needRefresh = false;

            // matchSymbolNums is a flat list of (symbol, count) pairs. The first count that
            // differs from the local current-game count is enough to trigger the refresh.
            for (int i = 0; i < ret.matchSymbolNums.Count; i += 2) 
            {
                if (ret.matchSymbolNums[i + 1] != mModel.GetCurGameMatchNum(ret.matchSymbolNums[i])) 
                {
                    needRefresh = true;
                    break;
                }
            }

            ClearGameData ();
            IsInGame = false;
            mModel.lastGameUnMatch = ret.unflipCards;
            // A first card still waiting for its pair is added to the unmatched list as a position
            // followed by its cached symbol, or as the position alone when no cached symbol is
            // found.
            if (CardFlipGameDataClass.IsPosValid(CurTurn1FlipPos))
            {
                mModel.lastGameUnMatch.Add(CurTurn1FlipPos);
                int symbol;
                if (mModel.TryGetBoardCache(CurTurn1FlipPos, out symbol))
                {
                    mModel.lastGameUnMatch.Add(symbol);
                }
            }
            // Same (symbol, count) pair layout as totalMatchNum in OnReqGameInit.
            for (int i = 0; i < ret.totalMatchNums.Count; i += 2) {
                mModel.SetTotalMatchNum(ret.totalMatchNums[i], ret.totalMatchNums[i + 1]);
            }

            for (int i = mViews.Count - 1; i >= 0; i--)
            {
                if (mViews[i] == null) {
                    mViews.RemoveAt(i);
                }
                else
                {
                    mViews[i].NotifyClaim(ret);
                }
            }

            // The re-init runs after the views have shown the claim, so they animate the server's
            // result first and then redraw from fresh state.
            if (needRefresh)
            {
                ReqGameInit();
            }
        }
        #endregion

        #region register of views
        // useful util functions
        static bool TryGetIconAtlas(out UIAtlas atlas)
        {
            atlas = null;
            atlas = SingletonMonoBehaviour<IconSpriteManager>.Instance.GetAtlas(TextureType.MEMGAME_ICON);
            return (atlas != null);
        }
        /// <summary>
        /// Points a quad's UVs at the sprite "i" followed by the symbol number in the memory-game
        /// icon atlas. When that atlas or sprite is missing, it uses "icon_default" from the item
        /// icon atlas instead. Returns true only when a sprite was applied. Otherwise it clears the
        /// material texture so no stale icon stays visible.
        /// </summary>
        public static bool SetSymbolMesh(MeshFilter symQuadMesh, MeshRenderer symRender, int symbol)
        {
            bool suc = false;
            string spName = "i" + symbol.ToString ();
            
            UIAtlas atlas;
            if (!TryGetIconAtlas (out atlas)) {
                atlas = SingletonMonoBehaviour<IconSpriteManager>.Instance.GetAtlas(TextureType.ICON_ITEM);
                spName = "icon_default";
            }
            if (atlas != null && atlas.GetSprite (spName) == null) {
                atlas = SingletonMonoBehaviour<IconSpriteManager>.Instance.GetAtlas(TextureType.ICON_ITEM);
                spName = "icon_default";
            }

            if (atlas != null)
            {
                UISpriteData sd = atlas.GetSprite(spName);
                if (sd != null)
                {
                    // The sprite rectangle is in atlas pixels. ConvertToTexCoords divides it by
                    // the texture size to get the 0–1 UV range the mesh expects.
                    Rect sprite = new Rect((float)sd.x, (float)sd.y, (float)sd.width, (float)sd.height);
                    Texture tex = atlas.texture;
                    sprite = NGUIMath.ConvertToTexCoords(sprite, tex.width, tex.height);
                    Vector4 uv = new Vector4(sprite.xMin, sprite.yMin, sprite.xMax, sprite.yMax);
                    // The corners are written as (min,min), (max,max), (max,min), (min,max). This
                    // order has to match the vertex order of the quad mesh, or the icon comes out
                    // flipped or skewed.
                    symQuadMesh.mesh.uv = new Vector2[]{
                                new Vector2(uv.x, uv.y), 
                                new Vector2(uv.z, uv.w),
                                new Vector2(uv.z, uv.y),
                                new Vector2(uv.x, uv.w)
                            };
                    // Only the first material gets the atlas texture, so the symbol renderer is
                    // expected to draw its icon with material 0.
                    symRender.materials[0].mainTexture = tex;
                    suc = true;
                }
            }
            if (!suc) {
                symRender.materials[0].mainTexture = null;
            }
            return suc;
        }

        public void RegistView(ICardFlipGameView view)
        {
            // Adding the same view twice has no effect, so each view is notified once per event.
            if (!mViews.Contains(view)) {
                mViews.Add(view);
            }
        }

        public void UnRegistView(ICardFlipGameView view)
        {
            mViews.Remove(view);
        }
        #endregion

        #region Handle Game Time update
        private void RegistGameTimeUp()
        {
            SingletonMonoBehaviour<GameTimeUpdateController>.Instance.RegistUpdate(this);
        }
        private void UnRegistGameTimeUp()
        {
            // The cast to UnityEngine.Object uses Unity's null check, so unregistering is skipped
            // if the time controller has already been destroyed, for example during scene
            // teardown.
            if ((UnityEngine.Object)SingletonMonoBehaviour<GameTimeUpdateController>.Instance != (UnityEngine.Object)null)
            {
                SingletonMonoBehaviour<GameTimeUpdateController>.Instance.UnRegistUpdate(this);
            }
        }

        /// <summary>
        /// Runs on every game-time tick. It updates the activity-end flag and free-turn refill
        /// before notifying views, so their handlers read the updated state.
        /// </summary>
        public void OnUpdateGameTime(long gameTime)
        {
            // In debug mode the requester is the CardFlipGameFakeNetRequest, which follows the game time.
            if (mIsDebug)
            {
                (NetRequester as CardFlipGameFakeNetRequest).OnUpdateGameTime(gameTime);
            }

            bool activityEnd = false;
            // activityEnd is true only on the tick where the end is first crossed, so
            // NotifyActivityEnd goes out once and no more.
            if (!IsActivityEnd && gameTime >= ActivityEndTime)
            {
                activityEnd = true;
                IsActivityEnd = true;
            }

            bool turnResumed = CheckTurnResume(gameTime);

            for (int i = mViews.Count - 1; i >= 0; i--)
            {
                if (mViews[i] == null) {
                    mViews.RemoveAt(i);
                }
                else
                {
                    if (activityEnd)
                    {
                        mViews[i].NotifyActivityEnd();
                    }
                    // Every live view receives every tick. A turn-change notice follows only on
                    // the tick where CheckTurnResume refilled free turns.
                    mViews[i].NotifyGameTime(gameTime);
                    if (turnResumed)
                    {
                        mViews[i].NotifyTurnChange(true);
                    }
                }
            }
        }
        #endregion
    }
}
