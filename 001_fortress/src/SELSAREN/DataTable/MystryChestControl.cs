using System;
using System.Collections;
using System.Collections.Generic;

using fortress;

namespace SELSAREN.DataTable
{
    /// <summary>
    /// The chest table ("mystryChest.csv"): after a header row, one chest per row, with the twelve
    /// columns that InventoryItemData.LoadFromText reads (id, '*'-separated server ids, forSale,
    /// start, end, sale start, sale end, price, sale price, icon, buy times, drop gear) and then
    /// the chest's name, description and mystery description, and its drops (ChestContentInfo's
    /// "itemId:count:probability" entries, '*'-separated). Rows with ids 30001 to 30100 are
    /// level chests, whose level is the id minus 30000; the other rows are mystery chests.
    /// </summary>
    public class MystryChestControl : GDS_CSV
    {
        private const int LEVEL_CHEST_BASE_ID = 30000;
        private const int LEVEL_CHEST_MAX_ID = 30100;

        private const int NAME_COLUMN = 12;
        private const int DESC_COLUMN = 13;
        private const int DESC_MYST_COLUMN = 14;
        private const int DROPS_COLUMN = 15;

        protected static MystryChestControl _sInstance;

        private List<InventoryItemData> mChests = new List<InventoryItemData>();
        private Dictionary<int, InventoryItemData> mChestById = new Dictionary<int, InventoryItemData>();
        private Dictionary<int, string[]> mTexts = new Dictionary<int, string[]>();

        public MystryChestControl()
            : base()
        {
        }

        public static MystryChestControl Instance
        {
            get
            {
                if (_sInstance == null)
                {
                    _sInstance = new MystryChestControl();
                    _sInstance.Init();
                }
                return _sInstance;
            }
        }

        public override string GetFileName()
        {
            return "mystryChest";
        }

        /// <summary>
        /// Loads the downloaded table, or the bundled one when none was downloaded.
        /// </summary>
        public void loadDataFromLocal()
        {
            LoadDataFromLocal();
        }

        /// <summary>
        /// Saves a downloaded table and loads it.
        /// </summary>
        public void saveGds(byte[] bytes)
        {
            SaveDataToLocal(bytes, true, false);
        }

        protected override void ParseCSVData(CSVReader csvReader)
        {
            base.ParseCSVData(csvReader);
            List<InventoryItemData> chests = new List<InventoryItemData>();
            Dictionary<int, InventoryItemData> chestById = new Dictionary<int, InventoryItemData>();
            Dictionary<int, string[]> texts = new Dictionary<int, string[]>();
            // Skips the header row.
            csvReader.ReadNextRecord();
            while (csvReader.ReadNextRecord())
            {
                InventoryItemData chest = new InventoryItemData();
                chest.LoadFromText(csvReader.Fields);
                if (csvReader.Fields.Length > DROPS_COLUMN)
                {
                    chest.mysteryDrops = ChestContentInfo.ParseList(csvReader.Fields[DROPS_COLUMN]);
                }
                chests.Add(chest);
                chestById[chest.ID] = chest;
                texts[chest.ID] = csvReader.Fields;
            }
            mChests = chests;
            mChestById = chestById;
            mTexts = texts;
        }

        public bool IsLevelChest(int itemId)
        {
            return itemId > LEVEL_CHEST_BASE_ID && itemId <= LEVEL_CHEST_MAX_ID;
        }

        public bool IsMystryChest(int itemId)
        {
            return mChestById.ContainsKey(itemId) && !IsLevelChest(itemId);
        }

        /// <summary>
        /// The level a player needs to open a level chest; 0 for any other item.
        /// </summary>
        public int GetLevelOfChest(int itemId)
        {
            return IsLevelChest(itemId) ? itemId - LEVEL_CHEST_BASE_ID : 0;
        }

        /// <summary>
        /// The chest's row, for a mystery chest only; null otherwise.
        /// </summary>
        public InventoryItemData GetMystryChestData(int itemId)
        {
            InventoryItemData chest = null;
            if (IsMystryChest(itemId))
            {
                chest = mChestById[itemId];
            }
            return chest;
        }

        /// <summary>
        /// Every mystery chest of the table, in table order.
        /// </summary>
        public UnityScript.Lang.Array GetAllMystryChest()
        {
            UnityScript.Lang.Array chests = new UnityScript.Lang.Array();
            foreach (InventoryItemData chest in mChests)
            {
                if (!IsLevelChest(chest.ID))
                {
                    chests.Push(chest);
                }
            }
            return chests;
        }

        /// <summary>
        /// The chest's price and sale window as a shop row reads them: price, salePrice,
        /// startTime, endTime (the sale window) and isShow. Null for an item the table lacks.
        /// </summary>
        public Hashtable GetMystryChestItem(int itemId)
        {
            InventoryItemData chest;
            if (!mChestById.TryGetValue(itemId, out chest))
            {
                return null;
            }
            return new Hashtable
            {
                {"price",     chest.Price},
                {"salePrice", chest.SalePrice},
                {"startTime", chest.SaleStartTime},
                {"endTime",   chest.SaleEndTime},
                {"isShow",    chest.isShow}
            };
        }

        public string GetChestImage(int itemId)
        {
            InventoryItemData chest;
            return mChestById.TryGetValue(itemId, out chest) ? chest.icon : string.Empty;
        }

        public string GetLevelChestImage(int itemId)
        {
            return GetChestImage(itemId);
        }

        public string GetChestName(int itemId)
        {
            return GetText(itemId, NAME_COLUMN);
        }

        public string GetChestDesc(int itemId)
        {
            return GetText(itemId, DESC_COLUMN);
        }

        public string GetChestDescMyst(int itemId)
        {
            return GetText(itemId, DESC_MYST_COLUMN);
        }

        private string GetText(int itemId, int column)
        {
            string[] row;
            if (!mTexts.TryGetValue(itemId, out row) || column >= row.Length)
            {
                return string.Empty;
            }
            return row[column];
        }
    }
}
