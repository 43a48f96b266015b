/*
 * Shows one artifact's details and lets the player claim it. A gear artifact is drawn as a gear
 * info panel; any other artifact is drawn as a name, icon and description. Below that come a list
 * of required pieces and a claim button. SetData must follow Init: it registers the artifact with
 * the shared GearExchangeMan, builds the gear panel when needed, then calls Reset, which lays the
 * controls out top to bottom and rebuilds the piece rows. Piece rows report back through
 * handleItemAction, and Reset runs again after each gear selection and after each successful
 * claim.
 */
using System;
using UnityEngine;
using Boo.Lang;
using fortress;

[Serializable()]
public class ArtifactItemDetail : UIObject, IEventHandler {

	/// <summary>
	/// Template cloned once per artifact piece on every Reset.
	/// </summary>
	public PieceItemDetail gearPiecePrefab;

	/// <summary>
	/// Template cloned in SetData only when the artifact category is a gear.
	/// </summary>
	public GearInfoPanel gearInfoPanelPrefab;

	public Label lblBg;
	public Label lbl_x;
	public ItemPic lbl_icon;
	public Button btnClaim;
	public Label lblDes;
	public Label line;
	public ComposedUIObj pieceList;
	public Label requireLabel;
	public Label piecesBg;

	/// <summary>
	/// A clone of gearInfoPanelPrefab; while it is non-null, DrawNormal and Reset use the gear
	/// layout, and OnClear destroys it and sets it back to null.
	/// </summary>
	private GearInfoPanel gearInfoPanel;
	private Artifact artifact;
	private Arm arm;
	public int topPiece;
	public int itemHeight;
	public int offset;
	public bool showInpop;
	[SerializeField]
	Color itemCountTextColor;
	/// <summary>
	/// Called with no arguments after a successful claim, before the view is rebuilt.
	/// </summary>
	public ICallable claimOkDelegate;
	GearExchangeMan exchangeMan;

	public override void Init() {
		base.Init();
		this.lblBg.Init();
		this.lbl_x.Init();
		this.arm = null;
		this.requireLabel.Init();
		this.piecesBg.Init();
		this.piecesBg.visible = true;
		// The shared manager holds the target artifact and the chosen gears, and Reset reads
		// claimability from them.
		this.exchangeMan = GearExchangeMan.Instance();
		this.btnClaim.txt = Data.getArString("fortuna_gamble.win_claimButton");
	}

	public override int Draw() {
		DrawNormal();
		return 0;
	}

	public virtual void DrawNormal() {
		GUI.BeginGroup(rect);

		if (arm != null) {
			if (this.gearInfoPanel != null) this.gearInfoPanel.Draw();
		} else {
			this.lblBg.Draw();
			this.lbl_icon.Draw();
			this.lblDes.Draw();
		}

		this.lbl_x.Draw();
		this.line.Draw();
		this.requireLabel.Draw();
		this.piecesBg.Draw();
		this.pieceList.Draw();
		this.btnClaim.Draw();

		GUI.EndGroup();
	}

	/// <summary>
	/// The artifact is registered with the exchange manager before Reset so that
	/// CanClaimTargetArtifact describes this artifact when Reset reads it.
	/// </summary>
	public virtual void SetData(object param) {
		this.artifact = param as Artifact;
		this.exchangeMan.UpdateTargetArtifact(this.artifact);
		if (GearGDSCS.IsGear(this.artifact.category)) {
			this.arm = GearDataFactory.CreateArm(this.artifact.category);
			// The panel sits at the group origin with its own background off, and it receives the
			// artifact count along with the arm.
			this.gearInfoPanel = UnityEngine.Object.Instantiate(this.gearInfoPanelPrefab) as GearInfoPanel;
			this.gearInfoPanel.rect.y = 0;
			this.gearInfoPanel.rect.x = 0;
			this.gearInfoPanel.SetShowBg(false);
			this.gearInfoPanel.SetArm(this.arm, this.artifact.num);
		}
		Reset();
	}

	/// <summary>
	/// Returns the y just below a control plus a gap; a negative gap overlaps that control.
	/// Example: y 10, height 100, gap 5 gives 115.
	/// </summary>
	float CalcYFromUpper(UIObject uiObject, int gap) {
		return uiObject.rect.y + uiObject.rect.height + gap;
	}

	public virtual void Reset() {
		ArtifactItemDetail self = this;
		// Clearing first stops repeated Reset calls, after claims or gear selection, from stacking
		// duplicate piece rows.
		pieceList.clearUIObject();
		if (this.gearInfoPanel != null) {
			// Each control is placed below the one before it: line, requirement label, pieces
			// background, list (5 inside the background), then the button 10 below the background.
			line.rect.y = CalcYFromUpper(this.gearInfoPanel, 5);
			// The negative gaps pull the status mark up over the bottom of the image, and x puts
			// it 27 or 30 in from the image's right edge.
			lbl_x.rect.y = CalcYFromUpper(this.gearInfoPanel, -70);
			lbl_x.rect.x = (float)(this.gearInfoPanel.image.rect.x + this.gearInfoPanel.image.rect.width) - 27;
		} else {
			line.rect.y = CalcYFromUpper(this.lbl_icon, 5);
			lbl_x.rect.y = CalcYFromUpper(this.lbl_icon, -25);
			lbl_x.rect.x = (float)(this.lbl_icon.rect.x + this.lbl_icon.rect.width) - 30;
		}
		requireLabel.rect.y = CalcYFromUpper(line, 5);
		piecesBg.rect.y = CalcYFromUpper(requireLabel, 5);
		pieceList.rect.y = (float)(piecesBg.rect.y + 5);
		for (int i = 0; i < this.artifact.pieces.length; i++) {
			PieceItemDetail pieceItem = UnityEngine.Object.Instantiate(this.gearPiecePrefab) as PieceItemDetail;
			pieceItem.Init();
			pieceItem.SetStyle(false);
			pieceItem.SetData(this.artifact.pieces[i]);
			pieceItem.handlerDelegate = this;
		    // The last row hides its separator, so only the gaps between rows show lines.
		    if (i == this.artifact.pieces.length - 1)
				pieceItem.SetShowSeparator(false);
			else
				pieceItem.SetShowSeparator(true);
			pieceList.addUIObject(pieceItem);
		}
		pieceList.AutoLayout();
		// The background follows the list height found by AutoLayout, plus 12 of padding.
		piecesBg.rect.height = pieceList.rect.height + 12;

		requireLabel.txt = Data.getArString("Museum.requirement")+string.Empty;
		btnClaim.rect.y = CalcYFromUpper(piecesBg, 10);

		// The control ends 15 below the button; ArtifactPopup reads this height to size itself.
		rect.height = this.btnClaim.rect.y + this.btnClaim.rect.height + 15;
		// Example: num 3 gives the localized item name followed by "X 3" in itemCountTextColor.
		if (this.artifact.num > 1)
			this.lblBg.txt = string.Format("{0} <color=#{2}>X {1}</color>", Data.getArString("itemName.i"+artifact.category), artifact.num, Global.ColorToHex(itemCountTextColor));
		else this.lblBg.txt = Data.getArString("itemName.i"+artifact.category);
		this.lblDes.txt = Data.getArString("itemDesc.i"+artifact.category);
		this.lbl_icon.SetId(this.artifact.category);

		// Claimability comes from the exchange manager, so it changes once stored gear choices
		// change; in the other branch the button is disabled and OnClick is not assigned.
		if (this.artifact != null && exchangeMan.CanClaimTargetArtifact) {
			this.lbl_x.mystyle.normal.background = TextureMgr.instance().LoadTexture("Textures/UI/icon/icon_satisfactory") as Texture2D;
			this.btnClaim.mystyle.normal.background = TextureMgr.instance().LoadTexture("Textures/UI/button/button_60_blue_normal") as Texture2D;
			this.btnClaim.mystyle.active.background = TextureMgr.instance().LoadTexture("Textures/UI/button/button_60_blue_down") as Texture2D;
			this.btnClaim.OnClick = new Action(self.Claim);
			btnClaim.SetDisabled(false);
		} else {
			this.lbl_x.mystyle.normal.background = TextureMgr.instance().LoadTexture("Textures/UI/icon/icon_unsatisfactory") as Texture2D;
			this.btnClaim.mystyle.normal.background = TextureMgr.instance().LoadTexture("Textures/UI/button/button_60_grey_normal") as Texture2D;
			this.btnClaim.mystyle.active.background = TextureMgr.instance().LoadTexture("Textures/UI/button/button_60_grey_normal") as Texture2D;
			btnClaim.SetDisabled(true);
		}
	}

	public override void Update() {
	}

	public override void OnClear() {
		pieceList.clearUIObject();
		if (this.gearInfoPanel != null) {
            this.gearInfoPanel.OnPopOver();
			UIObject.TryDestroy(this.gearInfoPanel);
            this.gearInfoPanel = null;
        }
	}

	/// <summary>
	/// Notifies the owner first, then rebuilds the rows and the button state from the exchange
	/// manager.
	/// </summary>
	public virtual void OnClaimOK(HashObject result) {
		if (this.claimOkDelegate != null) this.claimOkDelegate.Call(new object[0]);
		Reset();
	}

	public virtual void Claim() {
		// The claim runs through the exchange manager, which returns the result to OnClaimOK
		// through a DelegateCallable.
		this.exchangeMan.ClaimArtifact(this.artifact, new DelegateCallable(new Action<HashObject>(OnClaimOK)));
	}
		
	/// <summary>
	/// Only "SelectGearsToExchange" is handled; any other action is ignored.
	/// </summary>
	public virtual void handleItemAction(string action, object @params) {
		switch(action) {
		case "SelectGearsToExchange": {
			Hash menuParams = new Hash();
			menuParams.Add("piece", @params);
			// The menu passes back a gds id and a list of ids to store; Reset then redraws the
			// pieces and the claim state from them.
			menuParams.Add("callback", new DelegateCallable(new Action<int, System.Collections.Generic.List<int>>((gdsId, playerIdList) => {
						exchangeMan.StoreExchangePlayerIdList(gdsId, playerIdList);
						Reset();
						})));
			MenuMgr.getInstance().PushMenu("GearSelectMenu", menuParams, "trans_immediate");
		break;}
		}
	}
}
