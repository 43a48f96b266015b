/*
 * Popup that unlocks the next PVE map by supplying the keys that the preceding map requires, using
 * owned master keys, key fragments or gems. OnPush takes the PVEMapItem, picks the normal or elite
 * key item IDs, finds the preceding map through PVEManager, and fills in the labels and button
 * states. Each use or buy action sends a UnityNet request. Its callback stores the server's
 * collected_keys on the cached map, updates local item counts, and calls UpdateMenu to refresh the
 * label and the parent map item. Init runs before OnPush and sets the button texts, the buy
 * handler and the icon tiles.
 */
using UnityEngine;
using fortress;

[System.Serializable]
public class PVEBuyKeyMenu : PopMenu
{
    public Label lblTitle;
    public Label lblLine;
    
    public Label lblKey;
    public Label lblKeyNum;//收集n个钥匙
    
    public Button btnBuyKey;//解锁
    public Label lblMith;//money
    
    public Label lblBack1;
    public Label lblMasterKey;//pic
    public Label lblKeyName;//钥匙的名字
    public Label lblMasterKeyNum;//已持有数量
    public Button btnUseMaster;//使用
    
    public Label lblBack2;
    public Label lblKeyFrag;//pic
    public Label lblKeyFragName;//钥匙的名字
    public Label lblKeyFragNum;//已持有数量
    public Button btnUseFrag;//使用
    
    /// <summary>
    /// OnPush overwrites these IDs: 384/383 for elite campaigns and 382/381 otherwise.
    /// </summary>
    public int MASTERKEY_ID = 382;
    public int FRAGKEY_ID = 381;
    int mapID;
    /// <summary>
    /// Collected and required keys of the preceding map, shown as (curKeys/allKeys).
    /// </summary>
    int curKeys = 0;
    int allKeys;
    /// <summary>
    /// Gem price taken from the preceding map's unlock_nextmap_gem.
    /// </summary>
    int keyCost;
    public PVEMapItem parentMap;
    PVEMap lastMap;

    private bool isElitePVE = false;

    public override void Init()
    {
        base.Init();
        lblTitle.txt = Data.getArString("Pve.UnlockNextMapNow");
        parentMap = null;
        lblKey.Init();
        lblKeyNum.Init();
        btnBuyKey.Init();
        lblMith.Init();
        btnBuyKey.changeToGreen();
        btnBuyKey.txt = Data.getArString("Pve.BuyKeyBtn");
        btnBuyKey.OnClick = BuyAndUseKey;
        
        lblBack1.Init();
        lblMasterKey.Init();
        lblKeyName.Init();
        lblMasterKeyNum.Init();
        btnUseMaster.Init();
        btnUseMaster.txt = Data.getArString("Common.Use_button");
        // Both use buttons start grey with no handler; OnPush attaches one only when the player
        // owns at least one of that item.
        btnUseMaster.changeToGrey();

        lblBack2.Init();
        lblKeyFrag.Init();
        lblKeyFragName.Init();
        lblKeyFragNum.Init();
        btnUseFrag.Init();
        btnUseFrag.txt = Data.getArString("Common.Use_button");
        btnUseFrag.changeToGrey();
        
        // Both icons are tiles from the shared item sprite, named after the key item IDs.
        lblKeyFrag.tile.spt = TextureMgr.instance().ElseIconSpt();
        lblKeyFrag.useTile = true;
        lblKeyFrag.tile.SetSpriteEdge(0);
        lblKeyFrag.tile.name = MyItems.GetItemTileName(FRAGKEY_ID);
        lblMasterKey.tile.spt = TextureMgr.instance().ElseIconSpt();
        lblMasterKey.useTile = true;
        lblMasterKey.tile.SetSpriteEdge(0);
        lblMasterKey.tile.name = MyItems.GetItemTileName(MASTERKEY_ID);
    }

    public override void OnPush(object param)
    {
        base.OnPush(param);
        // param is expected to be a PVEMapItem; its map ID and chapter type drive every lookup
        // below.
        parentMap = param as PVEMapItem;
        mapID = parentMap.map.Id;
        // Elite is decided from the current chapter's campaign type, and it selects both the key
        // IDs and which UnityNet call is made.
        isElitePVE = (parentMap.curChapter.CampaignType == (int)_CampaignType.ELITE);
        if(isElitePVE)
        {
            MASTERKEY_ID = 384;
            FRAGKEY_ID = 383;
        }
        else{
            MASTERKEY_ID = 382;
            FRAGKEY_ID = 381;
        }
        int curChapterType = GetCampaignType();
        // Keys are counted on the map before this one; if no such map is found, the method returns
        // before any label is filled.
        lastMap = PVEManager.instance().getPreMap(mapID,curChapterType);
        if(lastMap == null)
            return;
        //CrystalMoney
        keyCost = lastMap.unlock_nextmap_gem;
        if(keyCost == -1)//未开启使用货币解锁
        {
            // The button turns grey but keeps the BuyAndUseKey handler set in Init.
            btnBuyKey.changeToGrey();
            lblMith.SetVisible(false);
        }
        allKeys = lastMap.unlock_next_keys;
        curKeys = lastMap.curKeys;
        lblKeyNum.txt  = "(" + curKeys + "/" + allKeys +")" + Data.getArString("Pve.CollectKeys");
        lblMith.txt  = "" + keyCost;
        //mv key
        lblKeyName.txt = Data.getArString("itemName.i"+MASTERKEY_ID);
        lblKeyFragName.txt= Data.getArString("itemName.i"+FRAGKEY_ID);
        // A use button turns blue and gets its handler only when the owned count is positive.
        long numMaster = MyItems.instance().countForItem(MASTERKEY_ID);
        lblMasterKeyNum.txt = Data.getArString("Common.Owned") + ": " + numMaster;
        if(numMaster > 0)
        {
            btnUseMaster.changeToBlue();
            btnUseMaster.OnClick = UsePVEMasterKey;
        }
        long numFrag = MyItems.instance().countForItem(FRAGKEY_ID);
        lblKeyFragNum.txt = Data.getArString("Common.Owned") + ": " + numFrag;
        if(numFrag > 0)
        {
            btnUseFrag.changeToBlue();
            btnUseFrag.OnClick = UsePVEFragKey;
        }
        // Gem purchase is offered only in normal campaigns.
        btnBuyKey.SetVisible(!isElitePVE);
        lblMith.SetVisible(!isElitePVE);
    }
    private int GetCampaignType()
    {
        // Returns 1 for elite and 0 for normal, the chapter type passed to getPreMap.
        return (isElitePVE)?1:0;
    }
    void UsePVEMasterKey()
    {
        // Using an item sends the key ID with -1 as the gem amount; BuyAndUseKey sends the
        // reverse, -1 as the key with the gem cost.
        if(isElitePVE)
            UnityNet.UseElitePVEKey(MASTERKEY_ID,-1,lastMap.Id,OnMasterKeyUsed,null);
        else
            UnityNet.UsePVEKey(MASTERKEY_ID,-1,lastMap.Id,OnMasterKeyUsed,null);
    }
    void UsePVEFragKey()
    {
        if(isElitePVE)
            UnityNet.UseElitePVEKey(FRAGKEY_ID,-1,lastMap.Id,OnFragKeyUsed,null);
        else
            UnityNet.UsePVEKey(FRAGKEY_ID,-1,lastMap.Id,OnFragKeyUsed,null);
    }
    void UpdateMenu(int keyID)
    {
        // Re-reads the preceding map so that the grey-out test sees the collected_keys the
        // callback just stored.
        PVEMap map = PVEManager.instance().getPreMap(mapID,GetCampaignType());
        // The label count is kept locally: a fragment adds one, while a master key or a purchase
        // (-1) jumps to the full count, so 2/5 becomes 3/5 or 5/5.
        if(keyID == FRAGKEY_ID)
            curKeys ++;
        else if(keyID == MASTERKEY_ID)
            curKeys = allKeys;
        else if(keyID == -1)
            curKeys = allKeys;
        lblKeyNum.txt  = "(" + curKeys + "/" + allKeys +")" + Data.getArString("Pve.CollectKeys");
        // Once the server's count reaches the requirement, all three buttons go grey, though their
        // handlers stay attached.
        if(map.curKeys >= map.unlock_next_keys)
        {
            btnUseFrag.changeToGrey();
            btnUseMaster.changeToGrey();
            btnBuyKey.changeToGrey();
        }
        // Lets the map item redraw its lock state.
        parentMap.UpdateUI();
    }
    void BuyAndUseKey()
    {
        bool canBuyAndUse = false;
        // Nothing is sent if the gem check fails.
        if(Payment.instance().CheckGems(keyCost))
            canBuyAndUse = true;
        if(canBuyAndUse)
        {
            if(isElitePVE)
                UnityNet.UseElitePVEKey(-1,keyCost,lastMap.Id,OnKeyBought,null);
            else
                UnityNet.UsePVEKey(-1,keyCost,lastMap.Id,OnKeyBought,null);
        }
    }
    public override int Draw()
    {
        // A disabled menu still paints on Repaint events but ignores other events, so its buttons
        // cannot be clicked.
        if ((disabled && Event.current.type != EventType.Repaint) || (!visible))
        {
            return 0;
        }
        else {
            GUI.BeginGroup(rect);
            DrawBackground();
            frameLabel.Draw();
            btnClose.Draw();
            lblTitle.Draw();
            lblLine.Draw();
            lblKey.Draw();
            lblKeyNum.Draw();
            btnBuyKey.Draw();
            lblMith.Draw();
            
            lblBack1.Draw();
            lblMasterKey.Draw();
            lblKeyName.Draw();
            lblMasterKeyNum.Draw();
            btnUseMaster.Draw();
            
            lblBack2.Draw();
            lblKeyFrag.Draw();
            lblKeyFragName.Draw();
            lblKeyFragNum.Draw();
            btnUseFrag.Draw();
            
            GUI.EndGroup();
        }
        return 0;
    }
    internal void OnMasterKeyUsed(HashObject result)
    {
        // On a response that is not ok, no count, item or label changes.
        if(Boo.Lang.Runtime.RuntimeServices.ToBool(result["ok"].Value))
        {
            PVEMap map = PVEManager.instance().getPreMap(mapID,GetCampaignType());
            // The server's collected count is written to the cached map before UpdateMenu reads
            // it.
            map.curKeys = Global.INT32(result["collected_keys"].Value);
            // Local inventory is adjusted with subtractItem rather than refetched, and the owned
            // label is rebuilt from the new count.
            MyItems.instance().subtractItem(MASTERKEY_ID);
            long ownedCount = MyItems.instance().countForItem(MASTERKEY_ID);
            lblMasterKeyNum.txt = Data.getArString("Common.Owned") + ": " + ownedCount;
            if(ownedCount == 0)
                btnUseMaster.changeToGrey();
            UpdateMenu(MASTERKEY_ID);
        }
    }
    internal void OnFragKeyUsed(HashObject result)
    {
        if(Boo.Lang.Runtime.RuntimeServices.ToBool(result["ok"].Value))
        {
            PVEMap map = PVEManager.instance().getPreMap(mapID,GetCampaignType());
            map.curKeys = Global.INT32(result["collected_keys"].Value);
            // Same sequence as the master key callback, applied to the fragment item.
            MyItems.instance().subtractItem(FRAGKEY_ID);
            long ownedCount = MyItems.instance().countForItem(FRAGKEY_ID);
            lblKeyFragNum.txt = Data.getArString("Common.Owned") + ": " + ownedCount;
            if(ownedCount == 0)
                btnUseFrag.changeToGrey();
            UpdateMenu(FRAGKEY_ID);
        }
    }
    internal void OnKeyBought(HashObject result)
    {
        if(Boo.Lang.Runtime.RuntimeServices.ToBool(result["ok"].Value))
        {
            PVEMap map = PVEManager.instance().getPreMap(mapID,GetCampaignType());
            map.curKeys = Global.INT32(result["collected_keys"].Value);
            UpdateMenu(-1);
            // Only the purchase path calls update_seed_ajax, after the menu refresh.
            UpdateSeed.instance().update_seed_ajax(true,null);
        }
    }

}
