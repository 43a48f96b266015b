/*
 * Drives a settings panel of four on/off switches: music, sound effects and two flags kept in
 * PlayerPrefs. Init sets the labels, restores each switch from its PlayerPrefs key, then runs
 * every click handler once so the restored states take effect in SoundMgr and the stored flags.
 * Each handler reads the switch's current on value rather than its argument. DrawItem shows the
 * third switch only when the game seed allows it, and otherwise moves the fourth switch up and
 * shrinks the background to fit.
 */
using Boo.Lang.Runtime;
using CompilerGenerated;
using fortress;
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

[Serializable]
public class SoundSubMenu : SubMenu
{
  public Label l_bg;
  public SoundItem item1;
  public SoundItem item2;
  public SoundItem item3;
  public SoundItem item4;
  /// <summary>
  /// Fetched once in Init and read on every DrawItem; when it is null the third switch stays
  /// hidden.
  /// </summary>
  private HashObject seed;

  public override void Init(ComposedMenu parent)
  {
    base.Init(parent);
    this.seed = GameMain.instance().getSeed();
    this.title.txt = Data.getArString("Settings.Sound");
    this.item1.l_text.txt = Data.getArString("Settings.Music");
    this.item1.b_switch.OnClick = (MulticastDelegate) new ObjectCallable(this.item1_Click);
    this.item2.l_text.txt = Data.getArString("Settings.Sound_Effects");
    this.item2.b_switch.OnClick = (MulticastDelegate) new ObjectCallable(this.item2_Click);
    this.item3.l_text.txt = Data.getArString("InstantBuild.confirmation");
    this.item3.b_switch.OnClick = (MulticastDelegate) new ObjectCallable(this.item3_Click);
    this.item4.l_text.txt = Data.getArString("ItemPurchase.Setting");
    this.item4.b_switch.OnClick = (MulticastDelegate) new ObjectCallable(this.item4_Click);
    this.item1.b_switch.textOn = this.item2.b_switch.textOn = this.item3.b_switch.textOn = this.item4.b_switch.textOn = Data.getArString("Settings.On");
    this.item1.b_switch.textOff = this.item2.b_switch.textOff = this.item3.b_switch.textOff = this.item4.b_switch.textOff = Data.getArString("Settings.Off");
    // A default of 1 turns each switch on when its key was never stored; any stored value other
    // than 1 turns it off.
    this.item1.b_switch.SetOn(PlayerPrefs.GetInt("GAME_MUSIC", 1) == 1);
    this.item2.b_switch.SetOn(PlayerPrefs.GetInt("GAME_SFX", 1) == 1);
    this.item3.b_switch.SetOn(PlayerPrefs.GetInt("INSTANT_FINISH", 1) == 1);
    this.item4.b_switch.SetOn(PlayerPrefs.GetInt("ITEM_PURCHASE_CONFIRM", 1) == 1);
    // The handlers ignore their argument, so passing null applies the restored states: music and
    // effects go to SoundMgr, and the two flags are written back as 0 or 1.
    this.item1_Click(null);
    this.item2_Click(null);
    this.item3_Click((object) null);
    this.item4_Click((object) null);
  }

  public override void OnPush(System.Object param)
  {
  }

  public virtual void item1_Click(System.Object param)
  {
    SoundMgr.instance().SetMusicEnable(this.item1.b_switch.on);
  }

  public virtual void item2_Click(System.Object param)
  {
    SoundMgr.instance().SetEffectEnable(this.item2.b_switch.on);
  }

  public virtual void item3_Click(System.Object param)
  {
    // Writes 1 for on and 0 for off, which matches the == 1 test Init uses when it reads the flag
    // back.
    PlayerPrefs.SetInt("INSTANT_FINISH", !this.item3.b_switch.on ? 0 : 1);
  }

  public virtual void item4_Click(System.Object param)
  {
    PlayerPrefs.SetInt("ITEM_PURCHASE_CONFIRM", !this.item4.b_switch.on ? 0 : 1);
  }

  public override void Update()
  {
  }

  public override void DrawItem()
  {
    this.l_bg.Draw();
    this.title.Draw();
    this.btnBack.Draw();
    this.item1.Draw();
    this.item2.Draw();
    // The third switch is drawn only when the seed exists and its popInstantPurchase value equals
    // 1. Otherwise the fourth switch moves from y 425 to 325, taking the third one's slot, and the
    // background shrinks from 403.6 to 312. Both rects are set again on every draw, so the layout
    // follows any change in the seed.
    if (!RuntimeServices.EqualityOperator((object) this.seed, (object) null) && RuntimeServices.EqualityOperator(this.seed["popInstantPurchase"].Value, (object) 1))
    {
      this.item3.Draw();
      this.item4.rect.y = (float) 425;
      this.l_bg.rect.height = 403.6f;
    }
    else
    {
      this.item4.rect.y = (float) 325;
      this.l_bg.rect.height = (float) 312;
    }
    this.item4.Draw();
  }

  public override void DrawBackground()
  {
  }

  public SoundSubMenu()
  {
  }
}
