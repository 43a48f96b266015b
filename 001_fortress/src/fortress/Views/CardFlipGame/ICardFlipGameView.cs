/*
 * Receives card flip game updates: activity end, init, each flip by position with its CardFlipRet,
 * a new game, turn changes flagged as add or not, claims and the game time.
 */
using fortress.DataClasses.CardFlipGame;

namespace fortress.Views.CardFlipGame
{
    public interface ICardFlipGameView
    {
        void NotifyActivityEnd();

        void NotifyGameInit();

        void NotifyCardFlip(int pos, CardFlipGameDataClass.CardFlipRet data);

        void NotifyNewGameStart();

        void NotifyTurnChange(bool isAdd);

        void NotifyClaim(CardFlipGameDataClass.ClaimSymbolsRet data);

        void NotifyGameTime(long gameTime);
    }
}
