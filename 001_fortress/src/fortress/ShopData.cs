/*
 * Works out how an item id is classified and which icon names draw it. Category lookup checks
 * mystery chests, then level chests, then the gear table, and only then the item list, so a chest
 * or gear id never takes the list's category; tile names and icon lists build on that result.
 * shopItems is one static map shared by all callers.
 */
using System.Collections.Generic;
using SELSAREN.DataTable;
namespace fortress
{
    public class ShopData    
    {
        public ShopData()        
        {
            
        }
		public static IDictionary<int,InventoryItemData> shopItems = new Dictionary<int,InventoryItemData>();
		
			


        /// <summary>
        /// Returns -1 when none of the sources knows the id.
        /// </summary>
        public static int GetItemCategory(int ID)
        {
            int category = -1;

            if (MystryChestControl.Instance.IsMystryChest(ID))
            {
                category = (int)Paykind.RandomChest;
            }
            else if (MystryChestControl.Instance.IsLevelChest(ID))
            {
                category = (int)Paykind.LevelChest;
            }
            else if (GearGDSCS.IsGear(ID))
            {
                category = (int)Paykind.Gear;
            }
            else
            {
                HashObject item = Datas.instance().itemlist()["i" + ID];
                if (item != null)
                {
                    category = Global.INT32(item["category"]);
                }
            }
            return category;
        }

        public static string GetItemTileName(int itemId)
        {
            int itemCate = GetItemCategory(itemId);
            string tileName = string.Empty;

            // Expendables and random chests fall back to tile "i10005" when their own tile is not
            // loaded; level chest images are used without that check.
            if (itemCate == (int)Paykind.BagExpendable)
            {
                if (TextureMgrCS.instance().IsTileExist("i" + itemId))
                {
                    tileName = "i" + itemId;
                }
                else
                {
                    tileName = "i10005";
                }
            }
            else if (itemCate == (int)Paykind.RandomChest)
            {
                string chestImage = MystryChestControl.Instance.GetChestImage(itemId);
                if (TextureMgrCS.instance().IsTileExist(chestImage))
                {
                    tileName = chestImage;
                }
                else
                {
                    tileName = "i10005";
                }
            }
            else if (itemCate == (int)Paykind.LevelChest) 
            {
                tileName = MystryChestControl.Instance.GetLevelChestImage(itemId);
            }
            else
            {
				tileName = Datas.instance().LoadTileNameFromSetting("i" + itemId, TextureType.ICON_ITEM);
            }

            return tileName;
        }

        public static List<string> ItemIcon(int itemId)
        {
            List<string> icons = new List<string>();

            int bagCate = ShopData.GetItemCategory(itemId);

            // Ids 30100 to 30999 are drawn as two layers, background first and mask second; other
            // ids get a single icon.
            if (itemId >= 30100 && itemId <= 30999)
            {
                icons.Add(getRuneItemBg(itemId));
                icons.Add(getRuneItemMask(itemId) );
            }
            else if (GearGDSCS.IsGear(itemId))
            {
                icons.Add( GearGDSCS.Instance.GetPic(itemId) );
            }
            else
            {
                icons.Add( GetItemTileName(itemId) );
            }
            return icons;
        }

        
        private static string getRuneItemMask(int itemId)
        {
            // The mask follows the last digit: 30123 gives "crest_3".
            int lastDigit = itemId % 10;
            return "crest_" + lastDigit;
        }


        /// <summary>
        /// Each hundred-block picks a background, e.g. 30250 gives "a0_4"; 30800 to 30999 fall
        /// through to "item_default".
        /// </summary>
        private static string getRuneItemBg(int itemId)
        {
                if(itemId>=30100 && itemId <= 30199)
                return "b0_4";
                if(itemId>=30200 && itemId <= 30299)
                return "a0_4";
                if(itemId>=30300 && itemId <= 30399)
                return "c0_4";
                if(itemId>=30500 && itemId <= 30599)
                return "b0_5";
                if(itemId>=30400 && itemId <= 30499)
                return "a0_5";
                if(itemId>=30600 && itemId <= 30699)
                return "c0_5";
                if(itemId>=30700 && itemId <= 30799)
                return "d0_4";
            return "item_default";
        }        
    }
}
