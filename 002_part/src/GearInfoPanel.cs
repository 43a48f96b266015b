/*
 * Draws a detail card for one Arm: a tiled gear image, the name in its rarity color with an
 * optional count, the attack, life and troop values, a star level, a legendary frame, the required
 * level, the enhance level, suitable-hero text and up to four gem sockets. SetArm is the entry
 * point; it stores the arm and count, fills the labels through SetText, resets and refills the gem
 * labels from the arm's socket list, and wires the image button to push GearPreviewMenu. Draw
 * returns early until an arm with non-null ArmSkills is set. It then draws inside the panel rect
 * through DrawItem, which subclasses override to add their own controls. The star and the
 * legendary frame hold resources that DestroyResource releases, and OnPopOver calls it.
 */
using System;
using fortress;

[System.Serializable]
public class GearInfoPanel : UIObject
{
    protected Arm arm = null;
    /// <summary>
    /// Read by SetText; a value above 1 appends an "X count" suffix to the name.
    /// </summary>
    protected int count = 1;
    /// <summary>
    /// Read only in SetArm, so a change takes effect at the next SetArm call; when false, the image
    /// button is disabled.
    /// </summary>
    public bool enableOpenPreview = true;
    public Label	descBg;
    public StarLevel star;      // 星星
    public LegendaryLevel legendaryFrame; //传说框
    public Label image;
    public Button btnClickImage;
    public Label armname;
    public Label require;           // 装备需求等级
    public Label titleBg;

    public Label enhanceLevel;  // 装备锻造等级
    public Label enhanceLvIcon; // 装备锻造图标
    public Label texLabel;      // 文本描述

    /// <summary>
    /// Set from the arm's rarity in SetText; it colors the name and tints texLabel in DrawItem.
    /// </summary>
    private UnityEngine.Color rareColor = UnityEngine.Color.white;

    public Label attack;
    public Label attackText;
    public Label life;
    public Label lifeText;
    public Label trooplimit;
    public Label trooplimitText;
    public Label labelHero;
    public Label labelHeroText;
    /// <summary>
    /// Init and SetJewel reset this many gem labels by index, so lblGem needs at least this many
    /// entries or the loops throw.
    /// </summary>
    private int MAX_JEWEL_NUM = 4;
    public Label lblGemBack;
    public LabelWithColor[] lblGem;

    /// <summary>
    /// Socket ids from the last SetJewel call, each cast to int before the socket checks.
    /// </summary>
    private UnityScript.Lang.Array jewelList;
    public IEventHandler handlerDelegate;

    public override void Init()
    {
        base.Init();
        // The stat icons are set once here from the property-kind textures, not per arm; SetText
        // only changes the value texts next to them.
        this.attack.mystyle.normal.background = fortress.Views.Jewel.ItemPropertyKind.GetTextureByKind(fortress.Views.Jewel.ItemPropertyKind.PROPERTY_KIND.KIND_ATTACK);
        this.life.mystyle.normal.background = fortress.Views.Jewel.ItemPropertyKind.GetTextureByKind(fortress.Views.Jewel.ItemPropertyKind.PROPERTY_KIND.KIND_LIFE);
        this.trooplimit.mystyle.normal.background = fortress.Views.Jewel.ItemPropertyKind.GetTextureByKind(fortress.Views.Jewel.ItemPropertyKind.PROPERTY_KIND.KIND_TROOPLIMIT);
        for (int i = 0; i < MAX_JEWEL_NUM; ++i)
        {
            this.lblGem[i].Init(0);
            this.lblGem[i].visible = true;
        }
    }

    /// <summary>
    /// Fills one gem label per socket; a locked socket shows the lock image even if it is also
    /// empty. Labels are first returned to the state Init leaves them in, so labels without a socket show that state.
    /// </summary>
    private void SetJewel(int armID)
    {
        for (int i = 0; i < MAX_JEWEL_NUM; ++i)
        {
            this.lblGem[i].Init(0);
            this.lblGem[i].visible = true;
        }
        // Sockets are looked up by the arm's PlayerID. A null list returns at once, so all labels
        // keep the reset state from the loop above.
        jewelList = (System.Array)fortress.Models.Jewel.JewelSocketsManager.Instance().GetJewelSockets(armID);
        if (jewelList == null)
        {
            return;
        }
        else
        {
            for (int i = 0; i < jewelList.length; ++i)
            {
                this.lblGem[i].SetVisible(true);
                bool Locked = fortress.Views.Jewel.JewelCommonLogic.IsJewelSocketLocked((int)jewelList[i]);
                bool isEmpty = fortress.Views.Jewel.JewelCommonLogic.IsJewelSocketEmpty((int)jewelList[i]);
                if (Locked)
                {
                    this.lblGem[i].SetLocked("Gemlock");
                    continue;
                }
                else if (isEmpty)
                {
                    this.lblGem[i].SetEmpty("gem_empty");
                    continue;
                }
                else
                {
                    fortress.Models.Jewel.JewelData jewelData = fortress.Models.Jewel.GDS.JewelGDS.Instance().GetJewelData((int)jewelList[i]);
                    int spriteWidth;
                    spriteWidth = default(int);
                    int spriteHeight;
                    spriteHeight = default(int);
                    // Both out values start at zero. For a filled socket, GetJewelIconValue gives
                    // the icon size that InitColor uses to set up the label.
                    fortress.Views.Jewel.JewelCommonLogic.GetJewelIconValue((int)jewelList[i], out spriteWidth, out spriteHeight);
                    this.lblGem[i].InitColor(spriteWidth, spriteHeight);
                }
            }
        }
    }

    /// <summary>
    /// count is stored before SetText because the name suffix reads it. arm.PlayerID is read for
    /// SetJewel, so a null arm throws here even though SetText returns early on null.
    /// </summary>
    public virtual void SetArm (Arm arm, int count) {
        this.arm = arm;
        this.count = count;
        this.SetText(arm);
        SetJewel(arm.PlayerID);
        if (this.btnClickImage != null)
        {
	        if (enableOpenPreview) this.btnClickImage.SetDisabled (false);
	        else this.btnClickImage.SetDisabled (true);
	        
	        // The handler reads this.arm when clicked, so the preview opens for whichever arm was
	        // set last.
	        btnClickImage.OnClick = new System.Action(delegate {
	            MenuMgr.getInstance ().PushMenu ("GearPreviewMenu", this.arm, "trans_pop");
	        });
        }
    }

    public virtual void SetShowBg (bool show) {
        this.descBg.visible = show;
    }

    private void SetNameColor (UnityEngine.Color color) {
        this.armname.mystyle.normal.textColor = color;
    }

    private void SetText (Arm arm) {
        if (arm == null)
            return;
        
        // The image is drawn as a tile from the gear sprite, and GearManager supplies the tile
        // name for this arm.
        this.image.useTile = true;
        this.image.tile.spt = TextureMgr.instance().GearSpt();
        string imageName = GearManager.Instance().GetImageName(arm);
        this.image.tile.name = imageName;
        float pos = this.image.rect.x + this.image.rect.width;       
        
        int enhanceLv;
        // The level label and its icon are hidden when SkillLevel is 0. Otherwise they are shown
        // with the number, for example "3" for SkillLevel 3.
        if (this.enhanceLevel != null) {
            enhanceLv = arm.SkillLevel;
            if (enhanceLv == 0) {
                this.enhanceLevel.SetVisible (false);
                this.enhanceLvIcon.SetVisible (false);
            } else {               
                this.enhanceLevel.SetVisible (true);
                this.enhanceLvIcon.SetVisible (true);
                this.enhanceLevel.txt = enhanceLv.ToString ();
            }
        }

        string name = GearManager.Instance().GetArmName(arm).ToString ();
        // For example, name "Sword" and count 3 give "Sword <color=#…>X 3</color>". Argument {2}
        // only fills the color tag.
        if (count > 1) this.armname.txt = string.Format("{0} <color=#{2}>X {1}</color>", name, count, "f7f411ff");
        else this.armname.txt = name;
        this.rareColor = fortress.GearManagerCommon.GetRareColor(arm.Rare);
        SetNameColor(this.rareColor);

        // heroGearinfo is looked up by GDSID. It and the fixed hero level string "0" are passed to
        // all three stat helpers and to the hero-name lookup below.
        string heroGearinfo = GearGDS.instance().GetHeroGearInfo( arm.GDSID );
        string heroLevel = "0";
        this.attackText.txt = GearUiHelp.GetGearAttackValue( arm, heroLevel, heroGearinfo );
        this.lifeText.txt = GearUiHelp.GetGearLifeValue( arm, heroLevel, heroGearinfo );
        this.trooplimitText.txt = GearUiHelp.GetGearTroopValue( arm, heroLevel, heroGearinfo );
        
        // The star control is sized by the arm's skill count before its level is set to StarLevel.
        this.star.Init (GearManager.Instance ().GetSkillCount (arm));
        this.star.Level = arm.StarLevel;

        // Made again for each arm, so the frame follows the current arm's GDSID and image rect.
        if (legendaryFrame)
            legendaryFrame.OnPopOver();
        legendaryFrame = LegendaryLevel.CreateInstance(arm.GDSID, this.image.rect);
        
        int reqLevel = GearManager.Instance().GetArmReqLevel(arm);
        // The text is the localized prefix, four spaces, then the level, for example "<prefix>
        // 12".
        this.require.txt = Data.getArString("Gear.EquipmentRequireLevel") + "    " + reqLevel;

        int currCityOrder = GameMain.instance().getCurCityOrder();
        string gearSuitableHeroLevel = string.Empty;
        // labelHero is shown only when the lookup returns a non-empty string. Otherwise the text
        // is cleared and the label hidden, so no earlier arm's hero text remains.
        gearSuitableHeroLevel = fortress.GearManagerCommon.GetEnhanceEquipmentHeroNameColor(heroGearinfo, false, currCityOrder, heroLevel);        
        if (gearSuitableHeroLevel != string.Empty)
        {
            this.labelHeroText.txt = gearSuitableHeroLevel;   
            this.labelHero.visible = true;
        }
        else
        {
            this.labelHeroText.txt = string.Empty;   
            this.labelHero.visible = false;
        }
    }

    public override void Update () {
        
    }

    /// <summary>
    /// Hides the panel when no arm is set; otherwise shows it and refills the texts from the
    /// current arm.
    /// </summary>
    private void OnArmChanged () {
        if (this.arm == null) {
            this.SetVisible (false);
        } else {
            this.SetVisible (true);
            
            this.SetText (arm);
        }   
    }

    public virtual Arm TheArm {
        get { return this.arm; }
    }

    /// <summary>
    /// Releases the star and, if one exists, the legendary frame. GearSelectUIItem overrides this
    /// to release only the star.
    /// </summary>
    public virtual void DestroyResource () {
        this.star.OnPopOver();
        if (legendaryFrame)
            this.legendaryFrame.OnPopOver();
    }
    
    public override void OnPopOver() {
        this.DestroyResource();
    }

    /// <summary>
    /// Always returns 0. Nothing draws while the panel is hidden, has no arm, or the arm has null
    /// ArmSkills.
    /// </summary>
    public override int Draw () {
        if (!this.visible)
            return 0;
        
        if (this.arm == null)
            return 0;
        
        if (this.arm.ArmSkills == null)
            return 0;
        
        UnityEngine.GUI.BeginGroup(this.rect);
        this.DrawItem ();
        UnityEngine.GUI.EndGroup();
        return 0;
    }

    /// <summary>
    /// Draw order sets what ends up on top: backgrounds, image, the rarity-tinted texLabel, image
    /// button, legendary frame, stars, name and stats, then the level labels and gem labels last.
    /// </summary>
    protected virtual void DrawItem () {
        this.titleBg.Draw();
        this.descBg.Draw();
        this.image.Draw ();

        if (this.image != null)
        {
            UnityEngine.GUI.color = this.rareColor;
            this.texLabel.Draw();
            UnityEngine.GUI.color = UnityEngine.Color.white;
        }
        
        this.btnClickImage.Draw();
        if(legendaryFrame)
            this.legendaryFrame.Draw();
        this.star.Draw ();
        this.armname.Draw ();

        this.attack.Draw();
        this.attackText.Draw();
        this.life.Draw();
        this.lifeText.Draw();
        this.trooplimit.Draw();
        this.trooplimitText.Draw();
        this.labelHero.Draw();
        this.labelHeroText.Draw();
        
        this.require.Draw ();
        this.enhanceLevel.Draw ();
        this.enhanceLvIcon.Draw ();
        this.lblGemBack.Draw();
        // This loop covers the whole lblGem array, not just MAX_JEWEL_NUM entries.
        for (int i = 0; i < lblGem.Length; ++i)
        {
            (lblGem[i] as Label).Draw();
        }
    }
}
