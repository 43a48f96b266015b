/*
 * Answers the card-flip game's request interface from in-memory state and invokes each callback
 * synchronously before returning. A 16-card board of symbols and a list of face-up positions carry
 * the game. ReqGameInit builds a half-played board, ReqFlipCard reveals cards and spends turns,
 * and ReqClaimSymbols counts matched pairs into running totals. ReqOpenNewGame deals a fresh board
 * but keeps turns and totals. OnUpdateGameTime refills free turns on a fixed interval, and that
 * refill time feeds the turnResumeTime each response reports.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using fortress.DataClasses.CardFlipGame;
using CardFlipGameDataClass = fortress.DataClasses.CardFlipGame.CardFlipGameDataClass;

namespace fortress.Controllers.CardFlipGame
{
    public class CardFlipGameFakeNetRequest : SingletonMonoBehaviour<CardFlipGameFakeNetRequest>, ICardFlipGameNetRequest
    {
        // board 中的 card 的位置(index + 1)
        private List<int> mFaceUpPoses = new List<int>();
        //currect board
        private int[] mBoard = new int[16];
        /// <summary>
        /// Running count of matched pairs per symbol, summed over every ReqClaimSymbols call;
        /// starting a new game does not reset it.
        /// </summary>
        private Dictionary<int, int> mTotalMatch = new Dictionary<int, int>();
        private int mPayTurnLeft;
        /// <summary>
        /// Starts at 0 and is raised only by OnUpdateGameTime; ReqFlipCard spends it before
        /// mPayTurnLeft.
        /// </summary>
        private int mFreeTurnLeft;
        /// <summary>
        /// Unix time in seconds of the last free-turn refill; responses report turnResumeTime as
        /// this plus FREE_TURN_RECOVER_INTERVAL.
        /// </summary>
        private long mlastTurnRecoverTime;

        private readonly int GAME_ID = 90;
        private CardFlipGameDataClass.SageTowerSwitch SAGE_TOWER_SWITCH = CardFlipGameDataClass.SageTowerSwitch.sageTower;
        private readonly int MAX_FREE_TURN = 3;
        private readonly int BUY_TURN_TIME_LIMIT = 2;
        private int TURN_NUM_BUY_ONCE = 5;
        private readonly int BUY_TURN_PRICE = 100;
        private readonly int HERO_TYPE = 2;
        private readonly string GAME_TITLE_KEY = "GAME_TITLE_KEY";
        private readonly string GAME_DESC_KEY = "GAME_DESC_KEY";
        private List<int> ALL_SYMBOLS = new List<int>() { 6081, 6082, 6083 };
        private readonly long FREE_TURN_RECOVER_INTERVAL = 30;

        /// <summary>
        /// Each of the 16 cards is an independent draw from ALL_SYMBOLS, so a symbol can appear an
        /// odd number of times and not every card has a partner.
        /// </summary>
        private void InitBoard()
        {
            mFaceUpPoses.Clear();
            //生成随机board
            UnityEngine.Random.seed = (int)DateTime.Now.Ticks;
            for (int i = 0; i < mBoard.Length; ++i)
            {
                // The int overload of Random.Range excludes its upper bound, so the index runs
                // from 0 to Count-1.
                mBoard[i] = ALL_SYMBOLS[UnityEngine.Random.Range(0, ALL_SYMBOLS.Count)];
            }
        }

        /// <summary>
        /// Positions are 1-based: pos 1 reads mBoard[0] and pos 16 reads mBoard[15]; 0 or anything
        /// past 16 yields 0.
        /// </summary>
        private int GetBoardSym(int pos)
        {
            if (pos > 0 && pos <= mBoard.Length)
            {
                return mBoard[pos - 1];
            }
            return 0;
        }

        /// <summary>
        /// Same 1-based mapping; out-of-range positions are ignored without error.
        /// </summary>
        private void SetBoardSym(int pos, int symbol)
        {
            if (pos > 0 && pos <= mBoard.Length)
            {
                mBoard[pos - 1] = symbol;
            }
        }

        private void AddTotalMatchNum(int symbol, int num)
        {
            if (mTotalMatch.ContainsKey(symbol))
            {
                mTotalMatch[symbol] += num;
            }
            else
            {
                mTotalMatch.Add(symbol, num);
            }
        }

        private int GetTotalMatchNum(int symbol)
        {
            int ret;
            if (mTotalMatch.TryGetValue(symbol, out ret))
            {
                return ret;
            }
            return 0;
        }

        private void StartNewGame()
        {
            InitBoard();
            mFaceUpPoses.Clear();
        }

        /// <summary>
        /// Builds a mid-game state: pairs at positions 1/3 and 5/7, a pending first flip at 10,
        /// random cards elsewhere, and 2 paid turns.
        /// </summary>
        private void InitLastGameProgress()
        {
            InitBoard();
            mFaceUpPoses.Clear();

            DateTime now = DateTime.Now;
            UnityEngine.Random.seed = (int)now.Ticks;
            // Backdated 5 seconds, so the first reported turnResumeTime is 25 seconds from now.
            mlastTurnRecoverTime = GameMainCS.unixTimeFromSystem() - 5;

            //今弄2对
            mFaceUpPoses.AddRange(new List<int>{1,3,5,7});
            // Steps by two and gives consecutive entries one shared symbol; this needs an even
            // count, which the four positions provide.
            for (int i = 0; i < mFaceUpPoses.Count; i += 2)
            {
                int pos = mFaceUpPoses[i];
                int sym = ALL_SYMBOLS[UnityEngine.Random.Range(0, ALL_SYMBOLS.Count)];
                SetBoardSym(pos, sym);
                pos = mFaceUpPoses[i + 1];
                SetBoardSym(pos, sym);
            }

            //弄1不能配对的
            int pos_single = 10;
            // The fifth entry makes the count odd, which ReqGameInit reads as a pending first
            // flip.
            mFaceUpPoses.Add(pos_single);
            SetBoardSym(pos_single, ALL_SYMBOLS[UnityEngine.Random.Range(0, ALL_SYMBOLS.Count)]);

            //剩下的都随机
            for (int pos = 1; pos <= mBoard.Length; ++pos)
            {
                if (!mFaceUpPoses.Contains(pos))
                {
                    SetBoardSym(pos, ALL_SYMBOLS[UnityEngine.Random.Range(0, ALL_SYMBOLS.Count)]);
                }
            }

            // Free turns are left as they were.
            mPayTurnLeft = 2;
        }

        #region ICardFlipGameNetRequest impl
        public void ReqGameInit(Action<CardFlipGameDataClass.CardGameInit> callback)
        {
            InitLastGameProgress();

            CardFlipGameDataClass.CardGameInit ret = new CardFlipGameDataClass.CardGameInit();

            ret.leftTurnNum = mPayTurnLeft + mFreeTurnLeft;
            ret.turnRefillInterval = (int)FREE_TURN_RECOVER_INTERVAL;
            ret.leftFreeTurn = mFreeTurnLeft;
            ret.turnResumeTime = mlastTurnRecoverTime + FREE_TURN_RECOVER_INTERVAL;
            ret.isInGame = true;

            ret.matchedCards.Clear();
            // Flattens face-up cards into pos, symbol values; with an odd count the last position
            // becomes firstFlipPos instead. For [1,3,5,7,10], matchedCards gets eight values and
            // firstFlipPos is 10.
            for (int i = 0; i < mFaceUpPoses.Count; ++i)
            {
                if (i == mFaceUpPoses.Count - 1 && mFaceUpPoses.Count % 2 != 0)
                {
                    ret.firstFlipPos = mFaceUpPoses[i];
                    ret.firstFlipSym = GetBoardSym(ret.firstFlipPos);
                    break;
                }
                ret.matchedCards.Add(mFaceUpPoses[i]);
                ret.matchedCards.Add(GetBoardSym(mFaceUpPoses[i]));
            }
            ret.totalMatchNum.Clear();
            // Flattened as symbol, count in dictionary order; empty until a claim has matched
            // something.
            foreach (var item in mTotalMatch)
            {
                ret.totalMatchNum.Add(item.Key);
                ret.totalMatchNum.Add(item.Value);
            }

            ret.gameId = GAME_ID;
            ret.sageTowerSwitch = (int)SAGE_TOWER_SWITCH;
            ret.maxFreeTurn = MAX_FREE_TURN;
            ret.buyTurnTimeLimit = BUY_TURN_TIME_LIMIT;
            ret.turnNumBuyOnce = TURN_NUM_BUY_ONCE;
            ret.buyTurnPrice = BUY_TURN_PRICE;
            ret.heroType = HERO_TYPE;
            ret.gameTitleKey = GAME_TITLE_KEY;
            ret.gameDescKey = GAME_DESC_KEY;
            ret.allSymbols = ALL_SYMBOLS;

            if (callback != null) callback.Invoke(ret);
        }

        /// <summary>
        /// With secondFlipPos &gt; 0 this resolves a second flip and spends one turn; otherwise it
        /// only reveals firstFlipPos and records it as pending, at no cost.
        /// </summary>
        public void ReqFlipCard(int firstFlipPos, int secondFlipPos, Action<CardFlipGameDataClass.CardFlipRet> callback)
        {
            CardFlipGameDataClass.CardFlipRet ret = new CardFlipGameDataClass.CardFlipRet();
            ret.suc = true;
            ret.turnResumeTime = mlastTurnRecoverTime + FREE_TURN_RECOVER_INTERVAL;
            if (secondFlipPos > 0)
            {
                ret.symbol = GetBoardSym(secondFlipPos);
                // A firstFlipPos of 0 means the first card came from an earlier call, so the last
                // face-up entry is compared; that entry must exist.
                if (firstFlipPos != 0)
                {
                    ret.isMatched = GetBoardSym(firstFlipPos) == GetBoardSym(secondFlipPos);
                }
                else
                {
                    ret.isMatched = GetBoardSym(mFaceUpPoses[mFaceUpPoses.Count - 1]) == GetBoardSym(secondFlipPos);
                }
          
                if (ret.isMatched)
                {
                    // The second card is appended before the first, so a pair sent in one call is
                    // stored as second, first.
                    mFaceUpPoses.Add(secondFlipPos);
                    if (firstFlipPos != 0 && !mFaceUpPoses.Contains(firstFlipPos))
                    {
                        mFaceUpPoses.Add(firstFlipPos);
                    }
                }
                else
                {
                    // Undoes the pending first flip from an earlier call; a first card passed here
                    // and never recorded needs no undo.
                    if (firstFlipPos == 0 || mFaceUpPoses.Contains(firstFlipPos))
                    {
                        mFaceUpPoses.RemoveAt(mFaceUpPoses.Count - 1);
                    }
                }

                // Example: with free 1 and pay 2, this flip leaves free 0 and pay 2, and the next
                // flip leaves pay 1.
                if (mFreeTurnLeft > 0)
                {
                    mFreeTurnLeft--;
                }
                else
                {
                    mPayTurnLeft--;
                }
            }
            else //(firstFlipPos > 0)
            {
                ret.symbol = GetBoardSym(firstFlipPos);
                ret.isMatched = false;

                mFaceUpPoses.Add(firstFlipPos);
            }

            if (callback != null) callback.Invoke(ret);
        }

        public void ReqOpenNewGame(Action<bool> callback)
        {
            StartNewGame();
            if (callback != null) callback.Invoke(true);
        }

        /// <summary>
        /// Example: pay turns go from 2 to 7. The reported balance is Gems minus BUY_TURN_PRICE,
        /// and Gems is not assigned here.
        /// </summary>
        public void ReqBuyTurns(Action<CardFlipGameDataClass.BuyTurnNumRet> callback)
        {
            CardFlipGameDataClass.BuyTurnNumRet ret = new CardFlipGameDataClass.BuyTurnNumRet();

            mPayTurnLeft += TURN_NUM_BUY_ONCE;

            ret.curPayTurn = mPayTurnLeft;
            ret.curFreeTurn = mFreeTurnLeft;
            ret.curMithril = SELSARENPlayer.CurrentPlayer.Gems - BUY_TURN_PRICE;

            if (callback != null) callback.Invoke(ret);
        }

        public void ReqClaimSymbols(Action<CardFlipGameDataClass.ClaimSymbolsRet> callback)
        {
            CardFlipGameDataClass.ClaimSymbolsRet ret = new CardFlipGameDataClass.ClaimSymbolsRet();
            Dictionary<int, int> matchedCardsWithSym = new Dictionary<int, int>();
            // An unpaired pending flip is discarded before counting.
            if (mFaceUpPoses.Count % 2 != 0)
            {
                mFaceUpPoses.RemoveAt(mFaceUpPoses.Count - 1);
            }
            Dictionary<int, bool> getSyms = new Dictionary<int, bool>();
            for (int i = 0; i < ALL_SYMBOLS.Count; ++i )
            {
                getSyms.Add(ALL_SYMBOLS[i], false);
            }
            // Pairs are counted by symbol, not by neighbouring entries: a per-symbol flag toggles
            // on each occurrence, and every second occurrence adds one. Symbols A,A,B,B,A give A:1
            // and B:1.
            for (int i = 0; i < mFaceUpPoses.Count; ++i)
            {
                int pos = mFaceUpPoses[i];
                int sym = GetBoardSym(pos);
                if (getSyms[sym])
                {
                    if (matchedCardsWithSym.ContainsKey(sym))
                    {
                        matchedCardsWithSym[sym]++;
                    }
                    else
                    {
                        matchedCardsWithSym.Add(sym, 1);
                    }
                    getSyms[sym] = false;
                }
                else
                {
                    getSyms[sym] = true;
                }
            }

            foreach (var item in matchedCardsWithSym)
            {
                ret.matchSymbolNums.Add(item.Key);
                ret.matchSymbolNums.Add(item.Value);
                AddTotalMatchNum(item.Key, item.Value);
            }
            // Every symbol is listed in ALL_SYMBOLS order, with 0 for any never matched.
            foreach (int sym in ALL_SYMBOLS)
            {
                ret.totalMatchNums.Add(sym);
                ret.totalMatchNums.Add(GetTotalMatchNum(sym));
            }

            ret.unflipCards.Clear();
            // Face-up cards stay face-up after a claim because the list is not cleared.
            for (int pos = 1; pos <= mBoard.Length; ++pos)
            {
                if (!mFaceUpPoses.Contains(pos))
                {
                    ret.unflipCards.Add(pos);
                    ret.unflipCards.Add(GetBoardSym(pos));
                }
            }

            if (callback != null) callback.Invoke(ret);
        }

        //在fakenet里，参考该参数直接判断下次倒计时
        public void OnUpdateGameTime(long gameTime)
        {
            // The free pool jumps straight to MAX_FREE_TURN instead of growing by one. With last
            // 1000, gameTime 1029 does nothing and 1030 refills and stores 1030.
            if (gameTime - mlastTurnRecoverTime >= FREE_TURN_RECOVER_INTERVAL)
            {
                if (mFreeTurnLeft < MAX_FREE_TURN)
                {
                    mFreeTurnLeft = MAX_FREE_TURN;
                }

                // The timestamp moves even when the pool is already full, so the next refill is a
                // full interval later.
                mlastTurnRecoverTime = gameTime;
            }
        }

        #endregion
    }
}
