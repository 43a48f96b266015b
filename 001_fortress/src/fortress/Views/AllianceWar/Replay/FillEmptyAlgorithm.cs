/*
 * Compacts a list so its first N slots are occupied, where N is the count of non-empty items, by
 * moving items from the tail into earlier empty slots through the move delegate. The list itself
 * is not reordered, so isEmpty must see each move through the items' own state. Example: [_,A,_,B]
 * has N=2; slot 0 takes B from index 3, then slot 2 finds no donor past index 3 and the loop
 * stops, leaving [B,A,_,_].
 */
namespace fortress.Views.AllianceWar.Replay {
    using System.Collections.Generic;

    public class FillEmptyAlgorithm<T> {

        public delegate bool IsEmpty (T obj);
        public delegate void Move (int from, int to);

        public IsEmpty isEmpty { get; set; }
        public Move move { get; set; }

        private IList<T> allItems;

        public FillEmptyAlgorithm (IList<T> items) {
            allItems = items;
        }

        public void Apply () {
            int totalNotEmpty = 0;
            foreach (var item in allItems) {
                if (isEmpty (item)) {
                    continue;
                }
                ++totalNotEmpty;
            }

            int fillIdx = totalNotEmpty - 1;
            for (int i = 0; i < allItems.Count; ++i) {
                if (isEmpty (allItems [i])) {
                    bool moved = false;
                    while (++fillIdx < allItems.Count) {
                        if (!isEmpty (allItems[fillIdx])) {
                            move (fillIdx, i);
                            moved = true;
                            break;
                        }
                    }
                    if (!moved) {
                        break;
                    }
                }
            }
        }
    }
}
