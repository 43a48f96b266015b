/*
 * Keeps the state of a card flip game: configuration values in upper-case fields, turn and
 * purchase counters, and per-game records of flips, matches and the board. The private
 * dictionaries are reached through small helpers; the Add and Set ones insert a key or overwrite
 * it, and the Get ones return a default for a missing key. ClearGameData resets the per-game part
 * between games, while total match counts, symbol order and turn counters are kept.
 */
using System.Collections.Generic;
using UnityEngine;
using fortress.DataClasses.CardFlipGame;

namespace fortress.Models.CardFlipGame
{
    public class CardFlipGameModel
    {
        public int GAME_ID;
        public CardFlipGameDataClass.SageTowerSwitch SAGE_TOWER_SWITCH;
        public int MAX_FREE_TURN;
        public int TURN_REFILL_INTERVAL;
        public int BUY_TURN_TIME_LIMIT;
        public int TURN_NUM_BUY_ONCE;
        public int BUY_TURN_PRICE;

        public long activityEndTime = 0;    // 联盟塔活动结束时间
        public long exchangeEndTime = 0;    // 联盟塔兑换商店结束时间.
        public bool isActivityEnd = false;  // 活动是否结束.
        public bool isInGame = false;

        public List<int> ALL_SYMBOLS = new List<int>();
        public int HERO_TYPE = 1;
        public string GAME_TITLE_KEY = string.Empty;
        public string GAME_DESC_KEY = string.Empty;

        public int payTurnLeft = 0;
        public int freeTurnLeft = 0;
        public long turnResumeTime = 0;

        public int boughtTimes = 0;


        public Dictionary<int, int> AllSym2Order = new Dictionary<int, int>();
        /// <summary>
        /// -1 means that flip has not happened yet in the current turn; ClearGameData sets both
        /// back to -1.
        /// </summary>
        public int curTurn1FlipPos = -1; //当前回合中，第一次翻牌的位置
        public int curTurn2FlipPos = -1; //当前回合中，第二次翻牌的位置
        Dictionary<int, int> mCurGameMatchNums = new Dictionary<int, int>(); //当前种类卡牌的匹配次数

        Dictionary<int, int> mTotalMatchNums = new Dictionary<int, int>();//当前玩家卡牌种类的匹配次数

        public List<int> lastGameUnMatch = new List<int>();//存储上次游戏没有匹配过的卡牌

        public List<int> faceUpPoses = new List<int>();//当前玩家已翻牌的位置记录

        Dictionary<int, int> mBoardCache = new Dictionary<int, int>();//当前棋管盘上的牌

        public void AddSym2Order(int symbol, int order)
        {
            if (AllSym2Order.ContainsKey(symbol))
            {
                AllSym2Order[symbol] = order;
            }
            else
            {
                AllSym2Order.Add(symbol, order);
            }
        }

        /// <summary>
        /// A symbol with no stored order reads as 1. TryGetValue sets order to 0 on a miss, so the
        /// reassignment below is what yields 1.
        /// </summary>
        public int GetSymOrder(int symbol)
        {
            int order = 1;
            if (!AllSym2Order.TryGetValue(symbol, out order))
            {
                order = 1;
            }
            return order;
        }

        //增加符号对应的匹配次数
        public void AddCurGameMatchNum(int symbol, int matchCount)
        {
            if (mCurGameMatchNums.ContainsKey(symbol))
            {
                mCurGameMatchNums[symbol] += matchCount;
            }
            else
            {
                mCurGameMatchNums.Add(symbol, matchCount);
            }
        }

        public int GetCurGameMatchNum(int symbol)
        {
            int matchCount = 0;
            if (!mCurGameMatchNums.TryGetValue(symbol, out matchCount))
            {
                matchCount = 0;
            }
            return matchCount;
        }

        public void ClearCurGameMatchNums()
        {
            mCurGameMatchNums.Clear();
        }

        /// <summary>
        /// True as soon as any symbol has an entry, even one added with a count of 0.
        /// </summary>
        public bool HaveMatchedOnce()
        {
            return mCurGameMatchNums.Count > 0;
        }

        public void SetTotalMatchNum(int symbol, int matchCount)
        {
            if (mTotalMatchNums.ContainsKey(symbol))
            {
                mTotalMatchNums[symbol] = matchCount;
            }
            else
            {
                mTotalMatchNums.Add(symbol, matchCount);
            }
        }

        public int GetTotalMatchNum(int symbol)
        {
            int matchCount = 0;
            if (!mTotalMatchNums.TryGetValue(symbol, out matchCount))
            {
                matchCount = 0;
            }
            return matchCount;
        }

        public void ClearTotalMatchNum()
        {
            mTotalMatchNums.Clear();
        }

        /// <summary>
        /// Maps a board position to the symbol there; a second call for the same position replaces
        /// the symbol.
        /// </summary>
        public void AddBoardCache(int pos, int symbol)
        {
            if (mBoardCache.ContainsKey(pos))
            {
                mBoardCache[pos] = symbol;
            }
            else
            {
                mBoardCache.Add(pos, symbol);
            }
        }

        public bool TryGetBoardCache(int pos, out int symbol)
        {
            return mBoardCache.TryGetValue(pos, out symbol);
        }

        public void ClearBoardCache()
        {
            mBoardCache.Clear();
        }

        /// <summary>
        /// Leaves mTotalMatchNums, AllSym2Order, the free and paid turn counters, turnResumeTime
        /// and the config fields untouched, so they carry over from one game to the next.
        /// </summary>
        public void ClearGameData()
        {
            isInGame = false;
            boughtTimes = 0;
            ClearCurGameMatchNums();
            ClearBoardCache();
            lastGameUnMatch.Clear();
            faceUpPoses.Clear();
            curTurn1FlipPos = -1;
            curTurn2FlipPos = -1;
        }
    }
}
