/*
 * Shows an account panel with a free-account note, a list of bonus items, and buttons to create an
 * account or log in. The two buttons push the createWBIDMenu or loginWB submenu held by the
 * parent, so the parent must be a PlayerSetting. Each OnPush rebuilds the bonus list by cloning a
 * template row once for each entry of the paired static arrays. Going back and Clear empty that
 * list. OpenMenu switches to PlayerSetting and then selects this panel.
 */
using CompilerGenerated;
using fortress;
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

[Serializable]
public class WBID : SubMenu
{
  public Label advertise;
  [NonSerialized]
  public static int[] GiveItems = new int[2]{ 3, 2 };
  [NonSerialized]
  public static int[] GiveCounts = new int[2]{ 1, 2 };
  public SettingItem creat;
  public SettingItem manageId;
  public Label backLabel;
  public SimpleLabel line;
  public Label privetorDesc;
  public ComposedUIObj bonus;
  /// <summary>
  /// Template row: OnPush adds clones of it to the list, never the template itself.
  /// </summary>
  public BonusItem bonusItem;

  public override void Init(ComposedMenu parent)
  {
    base.Init(parent);
    this.creat.Init();
    this.creat.SetClickFunc(new ObjectCallable(this.CreatId));
    this.manageId.SetClickFunc(new ObjectCallable(this.Login));
    this.manageId.line.SetVisible(false);
    Datas data = Datas.instance();
    this.privetorDesc.txt = Data.getArString("WbidModal.FreeAccount");
    this.advertise.txt = Data.getArString("WbidModal.Bonus");
    this.creat.title.txt = Data.getArString("WbidModal.Create");
    this.manageId.title.txt = Data.getArString("WbidModal.AlreadyHaveId");
    this.bonus.clearUIObject();
  }

  public override void DrawItem()
  {
    this.backLabel.Draw();
    this.privetorDesc.Draw();
    this.line.Draw();
    this.advertise.Draw();
    this.bonus.Draw();
    this.creat.Draw();
    this.manageId.Draw();
    this.btnBack.Draw();
  }

  public virtual void CreatId(System.Object param)
  {
    // The cast uses as, so a parent that is not a PlayerSetting gives null here and then a
    // NullReferenceException.
    this.m_parent.PushSubMenu((this.m_parent as PlayerSetting).createWBIDMenu, param);
  }

  public virtual void Login(System.Object param)
  {
    this.m_parent.PushSubMenu((this.m_parent as PlayerSetting).loginWB, param);
  }

  public override void OnPush(System.Object param)
  {
    // Clearing first keeps repeated pushes from stacking duplicate rows.
    this.bonus.clearUIObject();
    int rowY = 0;
    int index = 0;
    for (int length = WBID.GiveItems.Length; index < length; ++index)
    {
      BonusItem bonusItem = UnityEngine.Object.Instantiate((UnityEngine.Object) this.bonusItem) as BonusItem;
      bonusItem.SetItemCount(WBID.GiveItems[index], WBID.GiveCounts[index]);
      bonusItem.rect.y = (float) rowY;
      this.bonus.addUIObject(bonusItem);
      // Rows are stacked by the template's height: with a height of 50 the two rows sit at y 0 and
      // 50. The int cast drops any fraction at each step.
      rowY = (int) ((float) rowY + this.bonusItem.rect.height);
    }
  }

  public override void Clear()
  {
    // Destroys the template itself as well as emptying the shown list.
    if ((UnityEngine.Object) this.bonusItem != (UnityEngine.Object) null)
      UIObject.TryDestroy(this.bonusItem);
    this.bonus.clearUIObject();
  }

  public override void DrawBackground()
  {
  }

  public override void DefaultBack(System.Object parram)
  {
    this.m_parent.PopSubMenu();
    // Empties the list after popping; the next OnPush builds it again.
    this.bonus.clearUIObject();
  }

  public static void OpenMenu()
  {
    // Opens PlayerSetting with the trans_pop transition, then looks up that menu instance so it
    // can switch to this panel.
    MenuMgr.instance.SwitchMenu("PlayerSetting", null, "trans_pop");
    PlayerSetting menu = MenuMgr.instance.GetMenu("PlayerSetting") as PlayerSetting;
    menu.SwitchToWBID();
  }

  public WBID()
  {
  }
}
