/*
 * Holds one shop item record with prices, category and time windows, loaded from a text row by
 * LoadFromText. Visibility and sale status come from those windows checked against a
 * caller-supplied time, and GetSalePrice picks the sale price only while a sale is live.
 * Limited-quantity sales keep a remaining count that UpdateLQSRemainingCount caps by interpolating
 * LQSTable over the elapsed share of the sale window, and IsOnSaleNow ends the sale once that
 * count reaches zero.
 */
using System;
using System.Collections.Generic;

using fortress;


namespace SELSAREN.DataTable
{
    //------------------------------------------------------------------------
    /// <summary>
    /// 商品的属性
    /// </summary>
    public class InventoryItemData : IDataItem
    {
        //商品的唯一ID
        public int ID;
        //优惠价格
        public int SalePrice;
        //原价
        public int Price;
        //若为物品，容量
        public int Count;
        //种类
        public int Category;
        public long StartTime;
        public long EndTime;

        //特价开始时间
        public long SaleStartTime;
        //特价结束时间
        public long SaleEndTime;

        public bool visible;
        // 活动限购
        private int LQSRemainingCount = int.MaxValue;
        // 时段限购(用特殊括号花)
        public Dictionary<int, int> LQSTable;
        public string[] serverId;
		//是否在使用积分进行交易
		public int forSale;

		public string icon;
		//这件商品总共能买几次
		public int buyTimes;

		public int dropGear;

        //可用
        public int avaliableCount;

        public int castarItemIndex;

        // A mystery chest's drops, from the chest table (MystryChestControl).
        public List<ChestContentInfo> mysteryDrops = new List<ChestContentInfo>();

        /// <summary>
        /// 是否显示，有时因为某些因素影响不活动进度情况下不显示活动
        /// </summary>
        public int isShow = 1;

        //　占星
		public static int MYSTRYCHEST_TYPE = 9;
		
		/// <summary>
		/// Expects at least 12 columns in fixed order; server IDs are split on '*', numeric columns
		/// throw on bad text, Category is always set to MYSTRYCHEST_TYPE, and Count, visible and
		/// LQSTable are left unchanged.
		/// </summary>
		public void LoadFromText(String[] columns)
		{
			ID = Int32.Parse(columns[0]);
			this.serverId = columns[1].Split(new char[] { '*' });
			//forSale 在使用积分
			this.forSale = Int32.Parse(columns[2]);
			StartTime = Int64.Parse(columns[3]);
 			EndTime = Int64.Parse(columns[4]);
			SaleStartTime = Int64.Parse(columns[5]);
			SaleEndTime = Int64.Parse(columns[6]);
			Price = Int32.Parse(columns[7]);
			SalePrice = Int32.Parse(columns[8]);
			icon = columns[9];
			Category = MYSTRYCHEST_TYPE;
			this.buyTimes = Int32.Parse(columns[10]);
			this.dropGear = Int32.Parse(columns[11]);
		}

        /// <summary>
        /// 不显当前是否在售
        /// </summary>
        public bool IsVisible(long CurTime)
        {
			// Both bounds are exclusive and zero disables the window: with StartTime 100 and
			// EndTime 200, times 101 to 199 are visible, 100 and 200 are not.
			return (StartTime != 0 && EndTime != 0 && StartTime < CurTime && CurTime < EndTime);
        }


        // 是否显示
        public bool IsShown()
        {
            return visible;
        }

        /// <summary>
        /// 是否是打折商品
        /// </summary>
        bool IsOnSale()
        {
            // A sale price of 0, or one not below the original price, never counts as a sale.
            return SalePrice > 0 && SalePrice < Price;
        }

        /// <summary>
        /// 是否是限购活动
        /// </summary>
        public bool IsOnLimitedQuantitySale()
        {
            return LQSTable != null;
        }

        // 是否在特价中
        public bool IsOnSaleNow(long CurTime)
        {
            // Needs a real discount and a live sale window with exclusive bounds; for
            // limited-quantity items the remaining count must also be above zero.
            bool ret = IsOnSale() && SaleStartTime != 0 && SaleEndTime != 0 && SaleStartTime < CurTime && CurTime < SaleEndTime;
            if (IsOnLimitedQuantitySale())
            {
                ret = ret && (LQSRemainingCount > 0);
            }
            return ret;
        }

        int GetSalePrice()
        {
            // Falls back to Price when no sale price is set, ignoring the sale window.
            return SalePrice == 0 ? Price : SalePrice;
        }
        /// <summary>
        /// 获取当前的售价
        /// </summary>
        public int GetSalePrice(long CurTime)
        {
            return IsOnSaleNow(CurTime) ? SalePrice : Price;
        }

        /// <summary>
        /// 获取价格Label上删除线的长度
        /// </summary>
        public static int GetPriceDeleteLineWidth(int Price)
        {
            // Width grows with digit count: one digit gives 15, two give 30, three or more give
            // 44, so 250 yields 44.
            if (Price < 10)
            {
                return 15;
            }
            else if (Price < 100)
            {
                return 30;
            }
            return 44;
        }


        public void InitLQSTable()
        {
            LQSTable = new Dictionary<int, int>();
        }

        /// <summary>
        /// 限购活动中 更新剩余数量
        /// </summary>
        public int UpdateLQSRemainingCount(long CurTime, int delta = 0)
        {
            // Applies delta before any check, so it is counted even outside the sale; returns 0
            // when there is no table or the sale is not live.
            LQSRemainingCount += delta;
            int minValue = 0;
            if (LQSTable == null || !IsOnSaleNow(CurTime))
            {
                return minValue;
            }
            double percent = (double)(100.0*(CurTime - SaleStartTime)) / (double)(SaleEndTime - SaleStartTime);

            int prevKey = 0;
            int nextKey = 100;


            // Finds the nearest keys below and above percent, starting from 0 and 100; a key
            // exactly equal to percent is ignored, so the table needs entries for 0 and 100 unless
            // nearer keys exist.
            foreach (KeyValuePair<int, int> kvp in LQSTable)
            {
                if (kvp.Key < percent && kvp.Key > prevKey)
                {
                    prevKey = kvp.Key;
                }
                else if (kvp.Key > percent && kvp.Key < nextKey)
                {
                    nextKey = kvp.Key;
                }
            }
            // Example: table {0:100, 50:40, 100:0} at percent 75 gives 40 + (int)(-40 * 0.5) = 20;
            // the count is only lowered to this value, never raised.
            minValue = LQSTable[prevKey] + (int)((LQSTable[nextKey] - LQSTable[prevKey]) * ((percent - prevKey) / (nextKey - prevKey)));
            if (minValue < LQSRemainingCount)
            {
                LQSRemainingCount = minValue;
            }
            return LQSRemainingCount;
        }
        public int GetLQSRemainingCount()
        {
            return LQSRemainingCount;
        }

        /// <summary>
        /// The drops the chest always gives (probability 1).
        /// </summary>
        public List<ChestContentInfo> GetMysteryDrops_Certain()
        {
            // Membership depends on exact equality with 1; GetMysteryDrops_Chance returns the
            // complement.
            return mysteryDrops.FindAll(drop => drop.probability == 1);
        }

        /// <summary>
        /// The drops the chest may give (any other probability).
        /// </summary>
        public List<ChestContentInfo> GetMysteryDrops_Chance()
        {
            return mysteryDrops.FindAll(drop => drop.probability != 1);
        }
    }
}
