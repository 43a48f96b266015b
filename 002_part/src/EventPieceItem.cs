/*
 * Shows one required piece of an event exchange: its icon, its name and description (or, for gear,
 * the gear name and a select button), the owned and needed counts, and a state icon that switches
 * between the satisfied and unsatisfied textures. setData takes an EventEntity.EventPiece, keeps
 * it, builds an Arm when the piece is gear, fills the texts by category and lays the count labels
 * out in one row. resetDisplay later refreshes only the owned count. UpdateUI reads the stored
 * piece, so setData must run before it, before Draw, and before the Select button is clicked.
 */
using System;
using fortress;

[System.Serializable]
public class EventPieceItem : UIObject {
    /// <summary>
    /// Cached from the last setData; resetDisplay compares against ownNum to skip the relayout when
    /// the owned count is unchanged.
    /// </summary>
    private int pieceId;
    private int ownNum;
    
    public ItemPic piecePic;
    public Label pieceDes;
    public Label pieceName;
    public Label labelArmName;
    public Label numDes;
    public Label numOwn;
    public Label numNeed;
    public Label iconState;
    public Button btnSelect;
    public UnityEngine.Texture2D satisfied;
    public UnityEngine.Texture2D unsatisfied;
    public Label line;
    public Label texLabel;
    public UnityEngine.Color rareColor;
    
    /// <summary>
    /// Non-null only after setData sees a gear piece; Draw uses it to choose the gear layout (arm
    /// name, Select button, tinted texLabel) over the name and description layout.
    /// </summary>
    private Arm arm = null;
    private EventEntity.EventPiece piece;
    
    public IEventHandler handlerDelegate;
    
    public EventPieceItem () {
    }
    
    public virtual int getId {
        get { return this.pieceId; }
    }
    
    public override void Init () {
        this.piecePic.Init();
        this.iconState.Init();
        this.pieceDes.Init();
        this.pieceName.Init();
        this.labelArmName.Init();
        this.numDes.Init();
        this.numOwn.Init();
        this.numNeed.Init();
        // Clearing arm here means Draw uses the name and description layout until setData receives
        // a gear piece.
        this.arm = null;
        this.line.Init();
        
        if (btnSelect != null)
        {
            btnSelect.txt = Data.getArString ("Common.Select");
            // The handler reads this.piece at click time, so it acts on the latest setData; for
            // example, with 1 owned and 2 needed it only pushes the notice, and with 2 owned it
            // passes the piece to handlerDelegate.
            btnSelect.OnClick = new System.Action(delegate {
                if (this.piece.ownNum < this.piece.needNum)
                    MenuMgr.getInstance().PushMessage(Data.getArString("GearExchange.NoticeNoGear"));
                else this.handlerDelegate.handleItemAction("SelectGearsToExchange", this.piece.ToPiece());
            });
        }
    }
    
    public override int Draw () {
        UnityEngine.GUI.BeginGroup(this.rect);
        this.piecePic.Draw();
        if (this.arm != null)
        {
            this.labelArmName.Draw();
            this.btnSelect.Draw();
            
            // GUI.color is shared IMGUI state, so it is set to the rarity color only for texLabel
            // and put back to white before later controls draw.
            UnityEngine.GUI.color = this.rareColor;
            this.texLabel.Draw();
            UnityEngine.GUI.color = UnityEngine.Color.white;
        }
        else
        {
        this.pieceDes.Draw();
        this.pieceName.Draw();
        }
        this.iconState.Draw();
        this.numDes.Draw();
        this.numOwn.Draw();
        this.numNeed.Draw();
        this.line.Draw();
        UnityEngine.GUI.EndGroup();
        return 0;
    }
    
    /// <summary>
    /// param is expected to be an EventEntity.EventPiece; with any other type the as-cast gives
    /// null and the first member access throws.
    /// </summary>
    public virtual void setData (object param) {
        EventEntity.EventPiece piece = param as EventEntity.EventPiece;
        
        this.piece = piece;
        if (this.piece.isGear)
        {
            // The Arm is built from the piece id, and its Rare value picks the color later used to
            // tint texLabel.
            this.arm = GearDataFactory.CreateArm(this.piece.id);
            this.rareColor = fortress.GearManagerCommon.GetRareColor(this.arm.Rare);
        }
        this.pieceId = piece.id;
        this.ownNum = piece.ownNum;
        // UpdateUI runs here because it needs this.piece, which is assigned just above.
        this.UpdateUI();
        this.piecePic.SetId(this.pieceId);
        // Text comes from a different source for each category: chest names and descriptions from
        // the chest table, level chests format the chest level into localized strings, gear only
        // sets the arm name, and anything else uses keys built from the id, such as
        // "itemDesc.i123" for id 123.
        if (piece.categary == MyItems.Category.MystryChest) {
            this.pieceDes.txt = SELSAREN.DataTable.MystryChestControl.Instance.GetChestDesc(this.pieceId);
            this.pieceName.txt = SELSAREN.DataTable.MystryChestControl.Instance.GetChestName(this.pieceId);
        } else if (piece.categary == MyItems.Category.LevelChest) {
            this.pieceDes.txt = Data.getArString("Common.LevelChestDesc", new int[] { SELSAREN.DataTable.MystryChestControl.Instance.GetLevelOfChest(this.pieceId) });
            this.pieceName.txt = Data.getArString("Common.LevelChestName", new int[] { SELSAREN.DataTable.MystryChestControl.Instance.GetLevelOfChest(this.pieceId) });
        } else if (piece.categary == MyItems.Category.GearItem)
        {
            this.labelArmName.txt = GearManager.Instance().GetArmName(this.arm).ToString();
        } else {
            this.pieceDes.txt = Data.getArString("itemDesc.i" + this.pieceId);
            this.pieceName.txt = Data.getArString("itemName.i" + this.pieceId);
        }
        this.numDes.txt = Data.getArString("Common.Owned") as string + ": ";
        // Lays the counts out in one row: numDes is sized to its text, numOwn starts 5 px after it
        // and is sized to its own text, and numNeed follows directly. For example, numDes at x 10
        // with width 60 puts numOwn at x 75, and a numOwn width of 12 puts numNeed at x 87.
        UnityEngine.Vector2 size = this.numDes.mystyle.CalcSize(new UnityEngine.GUIContent(this.numDes.txt));
        this.numDes.rect.width = size.x;
        this.numOwn.txt = piece.ownNum + string.Empty;
        size = this.numOwn.mystyle.CalcSize(new UnityEngine.GUIContent(this.numOwn.txt));
        this.numOwn.rect = new UnityEngine.Rect(this.numDes.rect.x + this.numDes.rect.width + 5, this.numOwn.rect.y, size.x, this.numOwn.rect.height);
        this.numNeed.txt = "/" + piece.needNum;
        this.numNeed.rect.x = this.numOwn.rect.x + this.numOwn.rect.width;
    }
    
    /// <summary>
    /// Only the owned count is redrawn: numOwn keeps its x, its width follows the new text, and
    /// numNeed moves to its right edge. UpdateUI runs even when the count is unchanged.
    /// </summary>
    public virtual void resetDisplay (object param) {
        EventEntity.EventPiece piece = param as EventEntity.EventPiece;
        if (piece.ownNum != this.ownNum) {
            this.ownNum = piece.ownNum;
            this.numOwn.txt = piece.ownNum + string.Empty;
            UnityEngine.Vector2 size = this.numOwn.mystyle.CalcSize(new UnityEngine.GUIContent(this.numOwn.txt));
            this.numOwn.rect.width = size.x;
            this.numNeed.rect.x = this.numOwn.rect.x + this.numOwn.rect.width;
        }
        this.UpdateUI();
    }
    
    /// <summary>
    /// For gear, the button turns grey when fewer are owned than needed and blue otherwise, and the
    /// icon shows satisfied once the gears selected in GearExchangeMan for this id reach the need.
    /// For example, need 3, own 5 and 2 selected gives a blue button with an unsatisfied icon.
    /// Other pieces show satisfied when owned &gt;= needed.
    /// </summary>
    public virtual void UpdateUI () {
        if (this.piece.isGear)
        {
            if (this.piece.ownNum < this.piece.needNum)
                this.btnSelect.changeToNoEdgeGreyOnly();
            else
                this.btnSelect.changeToNoEdgeBlueOnly();
            
            if (GearExchangeMan.Instance().GetSelectedGears(this.piece.id).Count >=
                this.piece.needNum)
            this.iconState.mystyle.normal.background = this.satisfied;
            else
                this.iconState.mystyle.normal.background = this.unsatisfied;
        }
        else
        {
            
            if (this.piece.needNum <= this.piece.ownNum)
            this.iconState.mystyle.normal.background = this.satisfied;
        else
        this.iconState.mystyle.normal.background = this.unsatisfied;
        }
    }
}
