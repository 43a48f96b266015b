/*
 * Shows a pop-up detail window for a chest-like item: its name, icon, description, price, optional
 * bulk-open message, a scrolling list of its contents and, for some categories, a claim button.
 * Init builds the UI groups once and fills drawerFactory with one shared drawer object per
 * category. OnPush then picks the drawer that matches the pushed data's "Category" and runs it.
 * The drawer writes back into this window's labels, the subItems and dropGearItems tables and the
 * list. DrawItem and Update render and tick whatever the drawer left visible, and OnPopOver
 * empties both lists when the window closes.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SELSAREN.DataTable;
using UnityScript.Lang;

[Serializable]
public class ChestDetail : PopMenu
{
    public ScrollList itemList;
    public SubItem subItem;

    public Label chestName;
    public Label chestDesc;
    public Label descMyst;
    public Label descMyst2;
    public SimpleLabel line;
    public Label line2;
    public Label chestBack;
    public ItemPic chestIcon;
    /// <summary>
    /// Item id read from the pushed data's "ID"; the drawers use it for text keys and icons, and
    /// the daily-reward drawer compares it with today's calendar day.
    /// </summary>
    private int chestId;

    public ComposedUIObj chestSummary;
    /// <summary>
    /// Contents table set by the drawers before InitSubItem; keys are item ids, either bare ("7")
    /// or prefixed ("i7"), and values are quantities.
    /// </summary>
    private HashObject subItems;
    /// <summary>
    /// Gear drop table whose values each carry "gid" and "cnt"; OnPush resets it to null, and only
    /// the mystery-chest drawers assign it again.
    /// </summary>
    private HashObject dropGearItems;

    public Label tipmsg;

    public Label price;
    public Label salePrice;
    public Label deleteLine;

    public Button btnClaim;

    public ScrollList itemList_mystery;
    public ComposedUIObj composedUI_mystery;
    public Label dividingTitle_mystery;
    public Label dividingList_mystery;
    public Label titleBackground_mystery;
    public SubItem_MysteryPreview originSubItem_mystery;
    public Label title1_mystery;
    public Label title2_mystery;

    /// <summary>
    /// Maps a category value, or the string key "Dennys", to a drawer instance; the same instances
    /// are reused on every push, with their window and data overwritten each time.
    /// </summary>
    public Hashtable drawerFactory;
    /// <summary>
    /// Drawer chosen for the current push; it stays referenced until the next OnPush replaces it.
    /// </summary>
    private IChestDetailDrawer myDrawer;

    public override void Init()
    {
        base.Init();

        itemList.Init(subItem);

        // Groups the header widgets so OnPopOver can clear them together and DrawItem can draw
        // them in one call.
        chestSummary.component = new UIObject[] {
            chestBack, chestName, price, deleteLine, salePrice, chestIcon, chestDesc
        };

        title.txt = fortress.Data.getArString("Common.Chest");

        descMyst2.txt = fortress.Data.getArString("itemDesc.MysteryChest_1");
            
        btnClaim.txt = fortress.Data.getArString("fortuna_gamble.win_claimButton");

        itemList.SetVisible(true);

        // 神秘箱先預長
        itemList_mystery.Init(originSubItem_mystery);
        itemList_mystery.SetVisible(false);

        title1_mystery.txt = fortress.Data.getArString("Offer.info_7");
        title2_mystery.txt = fortress.Data.getArString("Offer.info_8");


        var seed = GameMain.instance().getSeed ();
        drawerFactory = new Hashtable ();
        drawerFactory ["Dennys"] = new ChestDetailDrawer_Telvetia ();
        drawerFactory [MyItems.Category.Chest] = new ChestDetailDrawer_Chest ();
        drawerFactory [MyItems.Category.LevelChest] = new ChestDetailDrawer_LevelChest ();
        drawerFactory [MyItems.Category.SignRewordChest] = new ChestDetailDrawer_SignRewardChest ();
        drawerFactory [MyItems.Category.DailySignup] = new ChestDetailDrawer_DailyReward ();
        drawerFactory [MyItems.Category.DailySignup_SingleChest] = new ChestDetailDrawer_DailyReward_SingleChest ();
        // The seed flag is read only once, here, so the choice between the two mystery-chest
        // drawers holds for this window's lifetime; a missing key or any value other than 1
        // selects the older drawer.
        if ( null != seed["mchestNewUI"] && fortress.Global.INT32(seed["mchestNewUI"]) == 1)
        {
            drawerFactory [MyItems.Category.MystryChest] = new ChestDetailDrawer_MystryChest2 ();
        }else
        {
            drawerFactory [MyItems.Category.MystryChest] = new ChestDetailDrawer_MystryChest ();
        }
    }
	
    public override void OnPush(System.Object param)
    {
        var data = param as HashObject;
        base.OnPush(data);

        // Unboxing assumes "ID" holds an int; the value is stored before the drawer runs, because
        // every drawer reads chestId.
        chestId = RuntimeServices.UnboxInt32(data["ID"].Value);
		
        // Resets the list and layout to their default state, because the drawers are shared and
        // only set what differs for their own category.
        itemList.ClearData();
        itemList.SetVisible(true);
        dropGearItems = null;

        btnClaim.SetVisible(false);

        // Default list box: height 550 at y 275; DrawBulkOpenChest later moves it to y 330 when a
        // tip message is shown.
        itemList.rect.height = 550;
        itemList.rect.y = 275;
		
        tipmsg.SetVisible(false);

        chestIcon.SetId(chestId);

        // A category with no entry gives null from the Hashtable lookup, and so does any
        // non-drawer value because of the "as" cast; both cases fall through to
        // ChestDetailDrawer_Other.
        myDrawer = drawerFactory [data ["Category"].Value] as IChestDetailDrawer;
        if (myDrawer == null)
        {
            myDrawer = new ChestDetailDrawer_Other ();
        }
        // The window and data must be assigned before Initialize, which does nothing if either one
        // is null.
        myDrawer.myWindow = this;
        myDrawer.data = data;
        myDrawer.Initialize ();
    }
    
    public override void OnPopOver()
    {
        // Clears both content lists and both composed groups so that the next push starts with
        // nothing left over from this chest.
        itemList.Clear();
        chestSummary.clearUIObject();

        // 神秘箱預覽版
        itemList_mystery.Clear();
        composedUI_mystery.clearUIObject();
    }

    public override void DrawItem()
    {
        line.Draw();
        
        tipmsg.Draw();
		
        // The list is drawn before the header group, and the mystery preview group is drawn last
        // of all.
        itemList.Draw();

        chestSummary.Draw();
        descMyst.Draw();

        line2.Draw();

        descMyst2.Draw();

        btnClaim.Draw();

        // 神秘箱預覽版
        composedUI_mystery.Draw();
    }

    public override void Update()
    {
        // Only visible lists are ticked, so the hidden mystery list costs nothing for categories
        // that never show it.
        if (itemList.isVisible())
        {
            itemList.Update ();
        }

        if(itemList_mystery.isVisible())  
        {
            itemList_mystery.Update();
        }
    }

    #region 實作Private Method

    /// <summary>
    /// Builds the visible content list: the sorted sub-items come first, then the gear drops. If
    /// both are empty, the list keeps the empty data that OnPush left in it.
    /// </summary>
    private void InitSubItem(bool isLevelChest)
    {
        var db1 = GetSubItemDatas (isLevelChest);
        var db2 = GetGearDropData ();
        
        var itemDatas = db1.concat (db2);
        
        if (itemDatas.length != 0)
        {
            itemList.SetData (itemDatas);
            itemList.ResetPos ();
        }
    }

    /// <summary>
    /// Turns the subItems table into InventoryInfo entries in ascending id order. When isLevelChest
    /// is true, level-chest ids are moved to the front. An empty array is returned when subItems is
    /// null.
    /// </summary>
    private UnityScript.Lang.Array GetSubItemDatas(bool isLevelChest)
    {
        var itemDatas = new UnityScript.Lang.Array ();
        InventoryInfo subItemData = null;

        Dictionary<int, InventoryInfo> entryById = new Dictionary<int, InventoryInfo>();

        if (null != subItems)
        {
            var ary = _Global.GetObjectKeys(subItems);
            // Keys are compared by numeric id. A key starting with "i" is split on 'i' and element
            // 1 is taken, so "i12" becomes 12 while "7" stays 7, and the sorted order is "7",
            // "i12".
            ary.Sort((object a, object b) => {
                var aId = 0;
                var bId = 0;
                if ((a as string).IndexOf("i") == 0)
                {
                    aId = fortress.Global.INT32((a as string).Split(new char[] { 'i' })[1]);
                } else {
                    aId = fortress.Global.INT32(a);
                }
                if ((b as string).IndexOf("i") == 0)
                {
                    bId = fortress.Global.INT32((b as string).Split(new char[] { 'i' })[1]);
                } else {
                    bId = fortress.Global.INT32(b);
                }
                return aId - bId;
            });

            // The id parsing repeats the rule used by the sort comparer, so each entry's id
            // matches the order it was sorted by.
            for ( var i = 0; i < ary.length; i++)
            {
                subItemData = new InventoryInfo ();
                if ((ary[i] as string).IndexOf("i") == 0)
                {
                    subItemData.id = fortress.Global.INT32((ary[i] as string).Split (new char[] { 'i' })[1]);
                }
                else
                {
                    subItemData.id = fortress.Global.INT32(ary[i]);
                }
                subItemData.quant = fortress.Global.INT32(subItems [ary [i] as string]);

                // Unshift puts each level-chest id at the head of the list, so level chests come
                // out in reverse sorted order ahead of the others. For sorted ids 5 (level), 8 and
                // 9 (level), the list becomes 9, 5, 8.
                if (isLevelChest)
                {
                    if (MystryChestControl.Instance.IsLevelChest(subItemData.id))
                    {
                        // When an id is seen again, the first entry's quant is raised by one, not
                        // by the new entry's own quant, and no second row is added.
                        if (entryById.ContainsKey(subItemData.id))
                        {
                            entryById[subItemData.id].quant = entryById[subItemData.id].quant + 1;
                        }
                        else
                        {
                            itemDatas.Unshift(subItemData);
                            entryById.Add(subItemData.id, subItemData);
                        }
                    }
                    else
                    {
                        if (entryById.ContainsKey(subItemData.id))
                        {
                            entryById[subItemData.id].quant = entryById[subItemData.id].quant + 1;
                        }
                        else
                        {
                            itemDatas.Push(subItemData);
                            entryById.Add(subItemData.id, subItemData);
                        }
                    }
                }
                else
                {
                    if (entryById.ContainsKey(subItemData.id))
                    {
                        entryById[subItemData.id].quant = entryById[subItemData.id].quant + 1;
                    }
                    else
                    {
                        itemDatas.Push(subItemData);
                        entryById.Add(subItemData.id, subItemData);
                    }
                }
            }
        }
        return itemDatas; 
    }

    /// <summary>
    /// Converts the dropGearItems values into gear entries drawn with the gear sprite. An empty
    /// array is returned when the table is null.
    /// </summary>
    private UnityScript.Lang.Array GetGearDropData()
    {
        var itemDatas = new UnityScript.Lang.Array ();
        InventoryInfo gearData = null;

        Dictionary<int, InventoryInfo> entryById = new Dictionary<int, InventoryInfo>();

        if (null != dropGearItems)
        {
            // The order comes from GetObjectValues; no sort is applied, unlike the sub-items.
            var gearEntries = ((UnityScript.Lang.Array)(fortress.Global.GetObjectValues(dropGearItems)));
            for (int i = 0; i < gearEntries.length; i++) 
            {
                var item = gearEntries[i] as HashObject;
                gearData = new InventoryInfo ();
                gearData.id = fortress.Global.INT32 (item ["gid"]);
                gearData.quant = fortress.Global.INT32 (item ["cnt"]);
                gearData.category = MyItems.Category.GearItem;
                gearData.useGearSpt = true;

                // Repeated gear ids are merged the same way as sub-items: the first entry's count
                // goes up by one.
                if ( entryById.ContainsKey(gearData.id) )
                {
                    entryById [gearData.id].quant = entryById [gearData.id].quant + 1;
                }
                else
                {
                    itemDatas.Push (gearData);
                    entryById.Add(gearData.id, gearData);
                }
            }
        }

        return itemDatas;
    }

    private void InitSubItem_MysteryPreview()
    {
        // subitem 是magichestcontent表的，其中probability有兩種，一個是1 一個是0。
        // 帽示為 1 是百分之百獲得，0是有機率。目前改成預覽版，先分開顯示，無機率掉落的100％顯示，有機率的顯示掉落可能性。

        var itemDataCertain = GetMysteryPreviewDatas_Probably (null);
        // The certain-drop list is the one appended first in each row below, so every pair in
        // dropContent is certain drop, then chance drop.
        var itemDataProbabilly = GetMysteryPreviewDatas_Certainly (null);
        // The longer of the two lists sets the number of rows; the shorter side is padded with
        // blank InventoryInfo slots. For example, 3 certain drops and 1 chance drop give 6 cells:
        // c0, p0, c1, blank, c2, blank.
        var maxCount = Math.Max (itemDataProbabilly.length, itemDataCertain.length);
        var dropContent = new UnityScript.Lang.Array ();

        Action<UnityScript.Lang.Array, int> appendData = delegate (UnityScript.Lang.Array itemData, int curIndex) {
            // A blank slot is used once curIndex passes the last index of this list, which keeps
            // the two columns aligned row by row.
            if (itemData.length - 1 < curIndex )
            {
                var emptySlot = new InventoryInfo();
                dropContent.Push(emptySlot);
            }
            else
            {
                dropContent.Push(itemData[curIndex]);
            }
        };

        if (maxCount > 0)
        {
            for (var i = 0; i < maxCount; i++)
            {                
                appendData (itemDataProbabilly, i);
                appendData (itemDataCertain, i);
            }
        }
        
        // The preview list is only filled when the chest has at least one drop of either kind.
        if (dropContent.length > 0)
        {
            itemList_mystery.SetData (dropContent);
            itemList_mystery.ResetPos ();
        }
    }

    /// <summary>
    /// Reads the fixed drops for chestId from MyItems' mystery chest data; the parameter is not
    /// used.
    /// </summary>
    private UnityScript.Lang.Array GetMysteryPreviewDatas_Certainly(HashObject obj)
    {
        var chestData = MyItems.instance ().GetMystryChestData (this.chestId);
        var datas = chestData.GetMysteryDrops_Certain ().ToArray ();

        return GetMystryChestContentInfos (datas);  
    }


    /// <summary>
    /// Maps each ChestContentInfo to an InventoryInfo with the same id and count, keeping source
    /// order. Items whose category is GearItem are flagged to use the gear sprite.
    /// </summary>
    private UnityScript.Lang.Array GetMystryChestContentInfos(ChestContentInfo[] dropList)
    {
        InventoryInfo data = null;
        UnityScript.Lang.Array itemDatas = new UnityScript.Lang.Array();
        for (int i = 0, size = dropList.Length; i < size; i++)
        {

            data = new InventoryInfo();
            data.id = dropList[i].itemId;
            data.quant = dropList[i].itemCount;
            data.category = MyItems.GetItemCategory(data.id);
            if (data.category == MyItems.Category.GearItem)
            {
                data.useGearSpt = true;
            }
            itemDatas.Push(data);
        }

        return itemDatas;
    }

    /// <summary>
    /// Same as the certain-drop reader but uses the chance drops; the parameter is not used here
    /// either.
    /// </summary>
    private UnityScript.Lang.Array GetMysteryPreviewDatas_Probably(HashObject obj)
    {
        var chestData = MyItems.instance ().GetMystryChestData (this.chestId);
        var datas = chestData.GetMysteryDrops_Chance ().ToArray ();
           
        return GetMystryChestContentInfos (datas);                
    }
    #endregion

    /// <summary>
    /// Sends the sign-up reward claim for rewardDays. netBlock is set after the request is issued
    /// and cleared in both callbacks.
    /// </summary>
    private void ClaimSignUpRewards(int rewardDays)
    {
        UnityNet.ClaimUserSignupRewoards(
            delegate(HashObject result)
            {
                // On success the window closes first, then each returned item id is added to the
                // inventory and SignupPop is told which day was claimed.
                MenuMgr.instance.PopMenu("");
                MenuMgr.instance.PushMessage(fortress.Data.getArString("Common.actionSucess"));
                
                var tb = result["itemIds"].Table;
                for ( var i = 0; i < tb.Count; i++ )
                {
                    // Indexes the result table with the offset fortress.Global.ap added to i.
                    int id = fortress.Global.INT32(tb[fortress.Global.ap + i]);
                    MyItems.instance().AddItem(id);
                }

                (MenuMgr.instance.GetMenu ("SignupPop") as SignupPop).ClaimRewards(rewardDays);

                MenuMgr.instance.netBlock = false;
            },
            delegate(string msg, string errorCode)
            {
                MenuMgr.instance.netBlock = false;
                // Clears the block and returns false; the error callback does no other handling
                // here.
                return false;
            },
            rewardDays
            );

        MenuMgr.instance.netBlock = true;
    }

    /// <summary>
    /// Uses the data's "title" as the window title when present; otherwise it falls back to the
    /// generic chest title set in Init.
    /// </summary>
    private void DrawMenuTitle(HashObject data)
    {
        if(data["title"] != null)
        {
            title.txt = data["title"].Value as string;
        }
        else 
        {
            title.txt = fortress.Data.getArString("Common.Chest");
        }
    }

    /// <summary>
    /// A present "Error" key means a bulk-open result. A positive value picks the message key
    /// "BulkOpenChest.Error_" plus that number, and zero or below picks the success text; both are
    /// formatted with batchCount.
    /// </summary>
    private void DrawBulkOpenChest(HashObject data)
    { 
        if (data["Error"] != null)
        {
            tipmsg.SetVisible(true);
            if (fortress.Global.INT32(data["Error"]) > 0)
            {
                tipmsg.txt = string.Format(fortress.Data.getArString("BulkOpenChest.Error_" + fortress.Global.INT32(data["Error"])), fortress.Global.INT32(data["batchCount"]));
            }
            else
            {
                tipmsg.txt = string.Format(fortress.Data.getArString("BulkOpenChest.Success"), fortress.Global.INT32(data["batchCount"]));
            }

            // While a tip is shown the list moves down to y 330 so it sits below the message.
            itemList.rect.height = 550;
            itemList.rect.y = 330;
        }
        else
        {
            // Without an error key, the success tip is shown only when showOpenedNum is true, with
            // batchCount defaulting to 1 when absent.
            bool shouldShowNum = false;
            if (data ["showOpenedNum"] != null)
            {
                shouldShowNum = fortress.Global.ToBool (data ["showOpenedNum"]);
            }

            if (shouldShowNum)
            {
                var count = 1;
                if (data ["batchCount"] != null)
                {
                    count = fortress.Global.INT32 (data ["batchCount"]);
                }
                tipmsg.SetVisible (true);
                tipmsg.txt = string.Format (fortress.Data.getArString ("BulkOpenChest.Success"), count);
                itemList.rect.height = 550;
                itemList.rect.y = 330;
            }
            else
            {
                tipmsg.SetVisible (false);
                itemList.rect.height = 550;
                itemList.rect.y = 275;
            }
        }
    }

    /// <summary>
    /// Shows the price when "Price" exists. The strike-through line and the sale price appear only
    /// when "SalePrice" also exists, and all three are hidden when there is no price.
    /// </summary>
    private void DrawPrice(HashObject data)
    {
        if (data["Price"] != null)
        {
            price.SetVisible(true);
            price.txt = data["Price"].Value + string.Empty;

            if (data["SalePrice"] != null)
            {
                deleteLine.SetVisible (true);
                salePrice.SetVisible (true);
                salePrice.txt = data ["SalePrice"].Value + string.Empty;
            }
            else
            {
                deleteLine.SetVisible (false);
                salePrice.SetVisible (false);
            }
        }
        else
        {
            price.SetVisible(false);
            deleteLine.SetVisible(false);
            salePrice.SetVisible(false);
        }
    }

    /// <summary>
    /// Toggles the mystery preview group and list together; descMyst is hidden in both cases, so
    /// drawers that want it call SetVisible(true) afterwards.
    /// </summary>
    private void DrawMysteryPreview(bool shouldDraw)
    {
        composedUI_mystery.SetVisible (shouldDraw);
        itemList_mystery.SetVisible (shouldDraw);

        descMyst.SetVisible (false);
    }

    [Serializable]
    private class IChestDetailDrawer
    {
        public ChestDetail myWindow;
        public HashObject data;

        public virtual void Initialize()
        {
            if ( null != myWindow && null != data )
            {
                InitWindowFromData ();
            }
        }

        /// <summary>
        /// Fixed order: title, bulk tip, price, then the preview hidden. Subclasses that show the
        /// preview must call DrawMysteryPreview(true) after this base step.
        /// </summary>
        protected virtual void InitWindowFromData()
        {
            myWindow.DrawMenuTitle (data);
            myWindow.DrawBulkOpenChest (data);
            myWindow.DrawPrice (data);
            myWindow.DrawMysteryPreview (false);
        }
    }

    [Serializable]
    private class ChestDetailDrawer_SignRewardChest : IChestDetailDrawer
    {
        protected override void InitWindowFromData ()
        {
            base.InitWindowFromData ();
            myWindow.chestName.txt = string.Empty;
            myWindow.subItems = data ["subItems"];
            myWindow.btnClaim.SetVisible(true);
            myWindow.descMyst.SetVisible(false);

            // This list is shorter than the 550 height set in OnPush.
            myWindow.itemList.rect.height = 500;
            myWindow.title.txt = fortress.Data.getArString ("Common.Rewards");
            myWindow.chestDesc.txt = fortress.Data.getArString ("LogInCalendar.ClaimRewards");
            myWindow.btnClaim.txt = fortress.Data.getArString ("Common.Claim");
            myWindow.chestIcon.SetId (10022);
            // "claimed" is checked before "canclaim", so a reward that is already claimed stays
            // grey and disabled even if canclaim is true.
            if (RuntimeServices.EqualityOperator(data ["claimed"].Value, true)) 
            {
                myWindow.btnClaim.changeToGrey ();
                myWindow.btnClaim.SetDisabled (true);
                // An empty handler replaces any click action left by an earlier push, because the
                // button object is shared.
                myWindow.btnClaim.OnClick = new Action(delegate ()
                {
                });
                myWindow.btnClaim.txt = fortress.Data.getArString ("Common.Received");
            } 
            else if (RuntimeServices.EqualityOperator(data ["canclaim"].Value, true)) 
            {
                myWindow.btnClaim.changeToBlue ();
                myWindow.btnClaim.SetDisabled (false);
                myWindow.btnClaim.OnClick = new Action(delegate ()
                {
                    // rewardId is read when the button is clicked, not when the window opens.
                    var rewardDay = fortress.Global.INT32(data ["rewardId"]);
                    myWindow.ClaimSignUpRewards (rewardDay);
                });
            } 
            else 
            {
                // Locked state: the text comes from the overridable GetDisabledClaimButtonText,
                // which shows the remaining login days in this class.
                myWindow.btnClaim.txt = GetDisabledClaimButtonText ();
                myWindow.btnClaim.OnClick = new Action(delegate ()
                {
                });
                myWindow.btnClaim.changeToGrey ();
                myWindow.btnClaim.SetDisabled (true);
            }

            if (null != myWindow.subItems)
            {
                myWindow.InitSubItem (false);
                myWindow.descMyst2.SetVisible (false);
                myWindow.line2.SetVisible (false);
            }
        }

        protected virtual string GetDisabledClaimButtonText()
        {
            // Formats with data "remainDays", which must be present when neither flag is true.
            return string.Format(fortress.Data.getArString("LogInCalendar.LogInXDays"), data["remainDays"].Value);
        }
    }

    [Serializable]
    private class ChestDetailDrawer_DailyReward_SingleChest : ChestDetailDrawer_DailyReward
    {
        protected override void InitWindowFromData ()
        {
            base.InitWindowFromData ();
            var chestId = fortress.Global.INT32(data ["ChestID"].Value);

            myWindow.chestName.txt = fortress.Data.getArString ("itemName.i" + chestId);
            myWindow.chestDesc.txt = fortress.Data.getArString ("itemDesc.i" + chestId);
            myWindow.chestIcon.SetId (chestId);
        }
    }

    [Serializable]
    private class ChestDetailDrawer_DailyReward : ChestDetailDrawer_SignRewardChest
    {
        protected override void InitWindowFromData ()
        {
            base.InitWindowFromData ();
            myWindow.chestIcon.SetId (527);
            // This handler replaces the one the base set in all three states.
            myWindow.btnClaim.OnClick = new Action(delegate ()
            {
                CheckIn();
            });
        }
        /// <summary>
        /// A locked daily reward shows the plain claim text instead of a remaining-days count.
        /// </summary>
        protected override string GetDisabledClaimButtonText()
        {
            return fortress.Data.getArString("Common.Claim");
        }

        private void CheckIn()
        {
            // For this category chestId is compared with the calendar's current day; on any other
            // day the click only logs and sends no request.
            if (SignUpCalendar.Today () != myWindow.chestId) {
                UnityEngine.Debug.Log (string.Format("Not Today .. Today={0},chestId={1}", 
                    SignUpCalendar.Today (), myWindow.chestId));
                return;
            }

            UnityNet.UserCheckIn (
                delegate(HashObject result)
                {
                    var retSign = SignUpCalendar.SignedDays();
                    int today = SignUpCalendar.Today ();
                    // The day number is one-based, so day 3 marks index 2 of the signed-days
                    // array.
                    retSign[today - 1] = true;

                    SignUpCalendar.CheckIn (result, today);
                    SignUpCalendar.ClaimDailyReward (result, today);
                    myWindow.btnClaim.txt = fortress.Data.getArString ("Common.Received");
                    // After a successful check-in the button becomes a grey, disabled no-op,
                    // matching the claimed state, and SignupPop is refreshed.
                    myWindow.btnClaim.OnClick = new Action(delegate ()
                    {
                    });
                    myWindow.btnClaim.changeToGrey ();
                    myWindow.btnClaim.SetDisabled (true);

                    SignupPop signuppop = MenuMgr.instance.GetMenu ("SignupPop") as SignupPop;
                    signuppop.RefreshAfterDailySignup();

                    MenuMgr.instance.netBlock = false;
                },
                delegate(string msg, string errorCode)
                {
                    MenuMgr.instance.netBlock = false;
                    return false;
                });

            // Blocks further input until one of the callbacks clears netBlock.
            MenuMgr.instance.netBlock = true;
        }
    }

    [Serializable]
    private class ChestDetailDrawer_LevelChest : IChestDetailDrawer
    {
        protected override void InitWindowFromData()
        {
            base.InitWindowFromData ();
            myWindow.chestName.txt = fortress.Data.getArString ("Common.LevelChestName", new int[] { MystryChestControl.Instance.GetLevelOfChest(myWindow.chestId) });
            myWindow.subItems = data["subItems"];

            myWindow.descMyst.SetVisible(false);

            if (null != myWindow.subItems)
            {
                // Passing true moves level-chest entries to the front of the list.
                myWindow.InitSubItem(true);

                myWindow.chestDesc.txt = fortress.Data.getArString ("itemDesc.MysteryChest_1");
                myWindow.descMyst2.SetVisible(false);
                myWindow.line2.SetVisible(false);
            }
            else
            {
                myWindow.chestDesc.txt = fortress.Data.getArString("Common.LevelChestDesc", new int[] { MystryChestControl.Instance.GetLevelOfChest(myWindow.chestId) });
                // With no contents, the extra note and its divider are shown only outside the
                // shop.
                myWindow.descMyst2.SetVisible(! RuntimeServices.ToBool(data["inShop"].Value));
                myWindow.line2.SetVisible(! RuntimeServices.ToBool(data["inShop"].Value));
            }
        }
    }

    [Serializable]
    private class ChestDetailDrawer_Chest : IChestDetailDrawer
    {
        protected override void InitWindowFromData ()
        {
            base.InitWindowFromData ();
            myWindow.chestName.txt = fortress.Data.getArString("itemName.i" + myWindow.chestId);
            myWindow.chestDesc.txt = fortress.Data.getArString("itemDesc.i" + myWindow.chestId);
            myWindow.subItems = ((fortress.Data)Datas.instance()).chestlist()["i" + myWindow.chestId];
            myWindow.InitSubItem(false);
            myWindow.descMyst.SetVisible(false);
            myWindow.descMyst2.SetVisible(false);
            myWindow.line2.SetVisible(false);
        }
    }

    [Serializable]
    private class ChestDetailDrawer_MystryChest : IChestDetailDrawer
    {
        protected override void InitWindowFromData ()
        {
            base.InitWindowFromData ();

            myWindow.chestName.txt = MystryChestControl.Instance.GetChestName(myWindow.chestId);
            myWindow.chestDesc.txt = MystryChestControl.Instance.GetChestDesc(myWindow.chestId);

            myWindow.subItems = data["subItems"];
            myWindow.dropGearItems = data["gearDrop"];

            // 有這個代表不需要顯示mystery preview 而是要換回原本的顯示方式
            if (null != myWindow.subItems && null != myWindow.dropGearItems)
            {
                myWindow.InitSubItem(false);
                myWindow.descMyst.SetVisible(false);
                
                myWindow.chestDesc.txt = fortress.Data.getArString("itemDesc.MysteryChest_2");
                myWindow.descMyst2.SetVisible(false);
                myWindow.line2.SetVisible(false);
            }
            else
            {
                myWindow.descMyst.SetVisible(true);
                myWindow.descMyst.txt = MystryChestControl.Instance.GetChestDescMyst(myWindow.chestId);

                
                // The extra note and its divider are hidden when "inShop" is true.
                myWindow.descMyst2.SetVisible(! RuntimeServices.ToBool(data["inShop"].Value));
                myWindow.line2.SetVisible(! RuntimeServices.ToBool(data["inShop"].Value));

            }

        }
    }

    [Serializable]
    private class ChestDetailDrawer_MystryChest2 : IChestDetailDrawer
    {
        protected override void InitWindowFromData ()
        {
            base.InitWindowFromData ();

            myWindow.chestName.txt = MystryChestControl.Instance.GetChestName(myWindow.chestId);
            myWindow.chestDesc.txt = MystryChestControl.Instance.GetChestDesc(myWindow.chestId);
            
            myWindow.subItems = data["subItems"];
            myWindow.dropGearItems = data["gearDrop"];
            
            
            // 有這個代表不需要顯示mystery preview 而是要換回原本的顯示方式
            if (null != myWindow.subItems && null != myWindow.dropGearItems)
            {
                myWindow.InitSubItem(false);
                myWindow.descMyst.SetVisible(false);
                
                myWindow.chestDesc.txt = fortress.Data.getArString("itemDesc.MysteryChest_2");
                myWindow.descMyst2.SetVisible(false);
                myWindow.line2.SetVisible(false);
            }
            else
            {
                // The preview list is filled before it is made visible; DrawMysteryPreview(true)
                // also hides descMyst, which the base step had left unchanged.
                myWindow.InitSubItem_MysteryPreview();
                myWindow.descMyst2.SetVisible(! RuntimeServices.ToBool(data["inShop"].Value));
                myWindow.line2.SetVisible(! RuntimeServices.ToBool(data["inShop"].Value));

                myWindow.DrawMysteryPreview(true); 
            }
        }
    }

    [Serializable]
    private class ChestDetailDrawer_Telvetia : IChestDetailDrawer
    {
        protected override void InitWindowFromData ()
        {
            base.InitWindowFromData ();
            myWindow.chestName.txt = data ["Title"].Value as string;
            myWindow.chestDesc.txt = data ["Desc"].Value as string;

            myWindow.subItems = data ["SubItems"];
            myWindow.InitSubItem(false);
            myWindow.descMyst.SetVisible(false);
            myWindow.descMyst2.SetVisible(false);
            myWindow.line2.SetVisible(false);
        }
    }

    [Serializable]
    private class ChestDetailDrawer_Other : IChestDetailDrawer
    {
        protected override void InitWindowFromData ()
        {
            base.InitWindowFromData();
            myWindow.chestName.txt = fortress.Data.getArString("itemName.i" + myWindow.chestId);
            myWindow.chestDesc.txt = fortress.Data.getArString("itemDesc.i" + myWindow.chestId);
            myWindow.InitSubItem(false);
            myWindow.descMyst.SetVisible(false);
            myWindow.descMyst2.SetVisible(false);
            myWindow.line2.SetVisible(false);
            myWindow.itemList.SetVisible(false);
        }
    }
}
