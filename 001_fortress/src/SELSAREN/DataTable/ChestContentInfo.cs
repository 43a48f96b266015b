using System;
using System.Collections.Generic;

namespace SELSAREN.DataTable
{
    /// <summary>
    /// One drop of a mystery chest: itemCount of the item itemId, always given (probability 1) or
    /// only by chance (probability 0).
    /// </summary>
    public class ChestContentInfo
    {
        public int itemId;
        public int itemCount;
        public int probability;

        /// <summary>
        /// The drops of the chest table's content column: '*'-separated "itemId:count:probability"
        /// entries, e.g. "3:1:1*10011:2:0" gives item 3 once for sure and item 10011 twice by
        /// chance. Empty text gives no drops; an entry without a count counts 1, one without a
        /// probability is a chance drop.
        /// </summary>
        public static List<ChestContentInfo> ParseList(string text)
        {
            List<ChestContentInfo> drops = new List<ChestContentInfo>();
            if (string.IsNullOrEmpty(text))
            {
                return drops;
            }
            foreach (string entry in text.Split(new char[] { '*' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] parts = entry.Split(':');
                ChestContentInfo drop = new ChestContentInfo();
                drop.itemId = Int32.Parse(parts[0]);
                drop.itemCount = parts.Length > 1 ? Int32.Parse(parts[1]) : 1;
                drop.probability = parts.Length > 2 ? Int32.Parse(parts[2]) : 0;
                drops.Add(drop);
            }
            return drops;
        }
    }
}
