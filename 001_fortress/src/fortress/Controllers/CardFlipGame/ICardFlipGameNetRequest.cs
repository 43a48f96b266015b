/*
 * Declares card flip game server calls; each hands its typed CardFlipGameDataClass reply to a
 * callback, except opening a new game, which reports only a bool.
 */
using fortress.DataClasses.CardFlipGame;
using System;

namespace fortress.Controllers.CardFlipGame
{
    public interface ICardFlipGameNetRequest
    {
        void ReqGameInit(Action<CardFlipGameDataClass.CardGameInit> callback);

        /// <summary>
        /// Both board positions go out in one request.
        /// </summary>
        void ReqFlipCard(int firstFlipPos, int secondFlipPos,
            Action<CardFlipGameDataClass.CardFlipRet> callback);

        void ReqOpenNewGame(Action<bool> callback);

        void ReqBuyTurns(Action<CardFlipGameDataClass.BuyTurnNumRet> callback);

        void ReqClaimSymbols(Action<CardFlipGameDataClass.ClaimSymbolsRet> callback);
    }
}
