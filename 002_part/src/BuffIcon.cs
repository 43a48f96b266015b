/*
 * Shows the player's active buffs in a row of seven icon slots, an incoming-attack count with a
 * button to the watch tower, and a pulsing highlight for a glory event. Update polls the
 * BuffAndAlert singleton, rebuilds the slots only when it reports a change, and then clears its
 * alert and buff flags so each change is consumed once. Draw paints the current state inside this
 * object's rect, and UpdateFrame advances the highlight's fade using the frame time. Init must run
 * first, because it wires both buttons and fills the default slot before the first Update.
 */
using System;
using UnityEngine;

#region class BuffIcon
[System.Serializable]
public class BuffIcon : UIObject {

    #region class constructor
    /// <summary>
    /// The highlight starts at the 0.4 lower bound and fading in.
    /// </summary>
    public BuffIcon () {
        gloryLightDir = 1.0f;
        gloryLightAlpha = 0.4f;
    }
    #endregion

    #region member

    /// <summary>
    /// Attack counts above this are shown capped at this value.
    /// </summary>
    private static readonly int MAX_ATTACK_NUMBER	= 99;

    public Label iconAttack                         = null;
    public Label iconAttackNum                      = null;

    public Label iconBuff1                          = null;
    public Label iconBuff2                          = null;
    public Label iconBuff3                          = null;
    public Label iconBuff4                          = null;
    public Label iconBuff5                          = null;
    public Label iconBuff6                          = null;
    public Label iconBuff7                          = null;
    public Label gloryBufLight                      = null;
    public SimpleButton simpleBtn                   = null;
    public SimpleButton simpleBtnAlert              = null;
    public ComposedUIObj attackComponent            = null;
    public ComposedUIObj buffComponent              = null;

    private bool g_isDisplayAlert                   = false;

    /// <summary>
    /// Tile names are this prefix plus a buff id, for example buff_10 for the default icon.
    /// </summary>
    private static readonly string PATH				= "buff_";

    /// <summary>
    /// Sign of the fade step: +1 brightens the highlight, -1 dims it.
    /// </summary>
    private float gloryLightDir                     = 0.0f;
    private float gloryLightAlpha                   = 0.0f;

    #endregion

    #region Overrides	
    public override void Init () {
        iconAttack.Init();
        iconAttackNum.Init();

        iconAttack.useTile			= true;
		iconAttack.drawTileByGraphics = true;
        iconAttack.tile.spt			= TextureMgr.instance().ElseIconSpt();
        iconAttack.tile.name		= "buff_attack";

        iconBuff1.Init ();
        iconBuff2.Init ();
        iconBuff3.Init ();
        iconBuff4.Init ();
        iconBuff5.Init ();
        iconBuff6.Init ();
        iconBuff7.Init ();
        simpleBtn.Init ();
        simpleBtn.OnClick = handleClick;

        simpleBtnAlert.Init ();
        simpleBtnAlert.OnClick = handleClickAlert;

        g_isDisplayAlert = false;

        attackComponent.Init();
        buffComponent.Init();

        // Filling the default slot before Update leaves the button and an icon in place even if no
        // buff change is pending.
        setDefaultBuffIcon();

        gloryBufLight.SetVisible(false);

        Update ();
    }
    private void handleClickAlert(){
        // A position of -1 means there is no watch tower, so the click is ignored.
        int posFortower = Building.instance().getPositionForType(Constant.Building.WATCH_TOWER);
        if (posFortower == -1) return;

        Building.BuildingInfo buildinginfo = Building.instance().buildingInfo(posFortower, Constant.Building.WATCH_TOWER);
        MenuMgr.getInstance().PushMenu("WatchTowerMenu", buildinginfo);
        (MenuMgr.instance.GetMenu( "WatchTowerMenu" ) as Menu).SendMenuMessage( "SelectTab", 1 );
    }
    private void handleClick(){
        MenuMgr.getInstance().PushMenu("BuffMenu", null, "trans_pop");
        // Marking the click stops Update from showing the highlight again for the same glory
        // event.
        BuffAndAlert.instance().setClicked();

        gloryBufLight.SetVisible(false);
    }

    public override int Draw(){
        GUI.BeginGroup(rect);

        // The attack icon and its button are drawn only while Update has found attacks.
        if (g_isDisplayAlert) {
            attackComponent.Draw();
            simpleBtnAlert.Draw();
        }

        buffComponent.Draw();
        simpleBtn.Draw();
        
        // The alpha is set every frame so the pulse computed in updateGloryLight shows on screen.
        gloryBufLight.alpha = gloryLightAlpha;
        gloryBufLight.Draw();

        GUI.EndGroup();

        return 0;
    }

    public virtual bool isDisplayAlert {
        get { return g_isDisplayAlert; }
    }

    public override void Update () {
        BuffAndAlert.instance().update();

        if (BuffAndAlert.instance().isUpdateAlert){
            // The count text is refreshed only when it is positive; a zero count just hides the
            // alert.
            if (BuffAndAlert.instance().attackNum > 0) {
                g_isDisplayAlert             = true;
                iconAttackNum.txt            = createAttackNum(BuffAndAlert.instance().attackNum);
            }
            else
                g_isDisplayAlert             = false;
            BuffAndAlert.instance().setAlertFalse();
        }

        if (BuffAndAlert.instance().isUpdateBuff) {
            clearPic();
            Label label = null;

            int i;
            var list = BuffAndAlert.instance().buffIconForMainChrome;
            // Prepare the final list
            var newList = new System.Collections.Generic.List<int>();
            // GARD is placed first and DOUBLE_ATK second, and the other buffs follow in list
            // order.
            if (_Global.IsValueInArray( list, Constant.BuffType.GARD ))
                newList.Add((int)Constant.BuffType.GARD);
            if (_Global.IsValueInArray( list, Constant.BuffType.DOUBLE_ATK ))
                newList.Add((int)Constant.BuffType.DOUBLE_ATK);


            // Update the first set of slots to display
            for (i = 0 ; i < newList.Count; ++i) {
                // Buffs are right-aligned in the seven slots, starting at index 7 - list.length.
                // With [X, DOUBLE_ATK, Y], DOUBLE_ATK goes to slot 4, X to slot 5 and Y to slot 6.
                label = buffComponent.component[7-list.length+i] as Label;
                label.useTile   = true;
                label.tile.spt  = TextureMgr.instance().ElseIconSpt();
                label.tile.name = PATH + newList[i];
            }

            // Fill the remaining slots, skipping the ones already added
            int decalageOfNewComponents = 0;
            for (i=0; i < list.length; ++i) {
                var id = (int)list[i];
                if (newList.Contains(id))
                    continue;

                // Each skipped id leaves the offset unchanged, so the remaining buffs pack tightly
                // after the ones placed first.
                label = buffComponent.component[7-list.length + newList.Count + decalageOfNewComponents] as Label;
                label.useTile   = true;
                label.tile.spt  = TextureMgr.instance().ElseIconSpt();
                label.tile.name = PATH + id;
                decalageOfNewComponents ++;
            }

            if (list.length > 0) {                                              //buff > 0
                label = buffComponent.component[7-list.length] as Label;
                // Slot x is relative to buffComponent, so its x is added to put the button in
                // group coordinates. The width spans every used slot.
                simpleBtn.rect.x        = label.rect.x + buffComponent.rect.x;
                simpleBtn.rect.width    = label.rect.width * list.length ;

            } else {                                                            //buff == 0
                setDefaultBuffIcon();
            }
            
        }

        var has_new_glory_event = BuffAndAlert.instance().hasGloryEvent && !BuffAndAlert.instance().hasClicked;
        if (has_new_glory_event) {
            // isUpdateBuff is read before setBuffFalse below, so a buff change moves an already
            // visible highlight to the new slot layout.
            if (gloryBufLight.isVisible() == false || BuffAndAlert.instance().isUpdateBuff) {
                var list = BuffAndAlert.instance().buffIconForMainChrome;
                Label label;
                if (_Global.IsValueInArray( list, Constant.BuffType.GARD )) //buff has gard, use the second displayed slot
                    label = buffComponent.component[7-list.length+1] as Label;
                else //buff hasn't gard, use the first displayed slot
                    label = buffComponent.component[7-list.length] as Label;

                // The 68x68 rect is set from the chosen slot's position, 2 units above it and
                // shifted by the fixed x offset.
                gloryBufLight.rect = new Rect(label.rect.x + 300, label.rect.y - 2, 68, 68);
                gloryBufLight.SetVisible(true);
            }                
        } else if (BuffAndAlert.instance().hasGloryEvent == false) {
            gloryBufLight.SetVisible(false);
        }

        if (BuffAndAlert.instance().isUpdateBuff)
            BuffAndAlert.instance().setBuffFalse();
    }

    public virtual void UpdateFrame () {
        updateGloryLight();
    }

    private void updateGloryLight() {
        if (gloryBufLight.isVisible()) {
            // Alpha changes by 1 per second, so a full swing from 0.4 to 1 takes about 0.6 s. One
            // frame's step can overshoot a bound slightly before the direction flips.
            gloryLightAlpha += 1.0f * Time.deltaTime * gloryLightDir;
            if (gloryLightAlpha >= 1.0f)
                gloryLightDir = -1.0f;
            else if (gloryLightAlpha <= 0.4f)
                gloryLightDir = 1.0f;
        }
    }

    private void setDefaultBuffIcon(){
        // Slot 6 is the rightmost slot, and the button shrinks to cover only it.
        Label label             = buffComponent.component[6] as Label;
        simpleBtn.rect.x        = label.rect.x + buffComponent.rect.x;
        simpleBtn.rect.width    = label.rect.width;

        label.useTile           = true;
        label.tile.spt          = TextureMgr.instance().ElseIconSpt();
        label.tile.name         = PATH + "10";
    }

    private string createAttackNum(int attackCount){
        string attackString = null;

        // For example, 150 becomes "99", 5 becomes "05" and 42 becomes "42".
        if (attackCount > MAX_ATTACK_NUMBER)            attackString = MAX_ATTACK_NUMBER + String.Empty;
        else if(attackCount < 10)       				attackString = "0" + attackCount;
        else 									attackString = attackCount + String.Empty;

        return attackString;
    }

    private void clearPic(){
        Label label = null;
        // Every slot is reset so icons from a longer previous list do not stay behind when fewer
        // buffs remain.
        for (int i = 0; i < buffComponent.component.Length; i++){
            label                   = buffComponent.component[i] as Label;
            label.mystyle.normal.background = null;

            label.useTile           = false;
        }
    }

    public override void SetDisabled (bool disabled) {
        simpleBtn.SetDisabled(disabled);
        simpleBtnAlert.SetDisabled(disabled);
        // Both buttons are set explicitly before the base call applies the same disabled state to
        // this object.
        base.SetDisabled(disabled);
    }

    #endregion
}
#endregion
