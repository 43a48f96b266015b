/*
 * Shows localized gear help text for one of three topics, chosen by the argument passed when the
 * menu is pushed. Init builds the wood background and a cloned header whose left button pops the
 * menu, fills the fixed label texts and registers the menu with the gesture manager. OnPush casts
 * its argument to MenuType and clears the description, then AutoLayout fills the description and
 * moves the attribute and benefit labels below it. Each DrawItem pass draws the description and
 * then calls any activation callbacks. OnPopOver destroys the cloned header.
 */
using System;
using UnityEngine;
using Boo.Lang.Runtime;
using Boo.Lang;

[Serializable]
public class SkillInformationMenu : Menu, ITouchable
{
    public MenuHead baseMenuHead;
    public Button close;

    public SkillInformationItem item;
    public GearSkillItem itemNew;
    public Label attribute;
    public Label benifit;
    public Label type;
    private MenuType menuType;

    public override void Init()
    {
        base.Init();
        InitBackground();
        InitMenuHead();
        attribute.Init();
        benifit.Init();
        type.Init();

        attribute.txt = fortress.Data.getArString("Gear.AttributeIcon");
        benifit.txt = fortress.Data.getArString("Gear.BenefitTroops");
        SetTitle(fortress.Data.getArString("Gear.EquipmentAttributeTitle"));

        InitAbsoluteRect();
        description.Init();

        GestureManager.Instance().RegistTouchable(this);
    }

    void InitBackground()
    {
        m_color = new Color(1, 1, 1, 1);
        bgMiddleBodyPic.spt = TextureMgr.instance().BackgroundSpt();
        bgMiddleBodyPic.name = "ui_bg_wood";
    }

    public Label description;
    MenuHead mMenuHead;
    void InitMenuHead()
    {
        // The header is cloned from the serialized template, so changes to the title or handler
        // touch only this copy, which OnPopOver destroys.
        mMenuHead = (MenuHead)GameObject.Instantiate(baseMenuHead);
        mMenuHead.Init();
        mMenuHead.leftHandler = new System.Action(menuLeftHandler);
    }

    private void menuLeftHandler()
    {
        MenuMgr.instance.PopMenu(string.Empty);
    }

    public virtual void SetTitle(string title)
    {
        mMenuHead.l_title.txt = title;
    }

    public override void Update()
    {
        mMenuHead.Update();
        description.Update();
    }

    public override int Draw()
    {
        base.Draw();
        return 0;
    }

    public override void DrawItem()
    {
        description.Draw();
        DrawInterface();
    }

    public override void DrawBackground()
    {
        mMenuHead.Draw();
        // The middle background starts at y 90, and the top frame below is pinned at y 86 so it
        // overlaps the header's lower edge by a few pixels.
        bgStartY = 90;
        DrawMiddleBg();
        if (null != frameTop.spt)
        {
            frameTop.rect = new Rect(0, 86, frameTop.rect.width, frameTop.rect.height);
            frameTop.Draw(true);
        }
    }

    public override void OnPush(object hash)
    {
        base.OnPush(hash);
        // The argument must be a boxed MenuType or its int value; null or any other boxed type
        // throws at this unboxing cast.
        menuType = (MenuType)hash;
        description.txt = string.Empty;

        Read();
        AutoLayout();
    }
    [Serializable]
    public enum MenuType : int
    {
        Knight = 0,
        Grade,
        Strenthen,
    }

    void Read()
    {

    }

    public virtual void AutoLayout()
    {
        // A value outside the three cases leaves the description empty, as cleared in OnPush, and
        // the labels are placed directly under it.
        switch (menuType)
        {
            case MenuType.Knight:
                // Unity rich text: the gear and mount subtitles are white at size 25, and blank
                // lines separate each localized paragraph.
                description.txt =
                    "<size=25><color=\"#ffffff\">"
                    + fortress.Data.getArString("IngameHelp.GearSubtitle")
                    + "</color></size>"
                    + "\n"
                    +"\n"
                    + fortress.Data.getArString("IngameHelp.Gear_Text1")
                    + "\n"
                    +"\n"
                    + fortress.Data.getArString("IngameHelp.Gear_Text2")
                    + "\n"
                    +"\n"
                    + fortress.Data.getArString("IngameHelp.Gear_Text6")
                    + "\n"
                    + "\n"
                    +"<size=25><color=\"#ffffff\">"
                    + fortress.Data.getArString("IngameHelp.MountSubtitle")
                    + "</color></size>"
                    + "\n"
                    +"\n"
                    + fortress.Data.getArString("IngameHelp.Gear_Text7");
                break;
            case MenuType.Grade:
                description.txt = fortress.Data.getArString("IngameHelp.Gear_Text3");
                break;
            case MenuType.Strenthen:
                description.txt = fortress.Data.getArString("IngameHelp.Gear_Text4");
                break;
        }
        // For example, a description at y 100 whose text is 400 high puts the attribute label at y
        // 530, with the benefit label on the same row.
        int height = description.GetTxtHeight();
        attribute.rect.y = description.rect.y + height +30;
        benifit.rect.y = attribute.rect.y;
        height = attribute.GetTxtHeight();
    }

    public override void OnPopOver()
    {
        DestroyResources();
        TryDestroy(mMenuHead);
    }

    void DestroyResources()
    {
    }

    public override void OnPop() { }

    public override string GetName()
    {
        return string.Empty;
    }
    public override bool IsVisible()
    {
        return visible;
    }
    public override Rect GetAbsoluteRect()
    {
        return mAbsoluteRect;
    }

    private Rect mAbsoluteRect;
    void InitAbsoluteRect()
    {
        // A fixed 640 by 960 area is returned by GetAbsoluteRect, whatever the rect or screen
        // size.
        mAbsoluteRect = new Rect(0, 0, 640, 960);
    }

    public override int GetZOrder()
    {
        return 1000;
    }

    System.MulticastDelegate mActivated;
    /// <summary>
    /// The stored callback is not called here; DrawInterface invokes it on every DrawItem pass.
    /// </summary>
    public override void SetTouchableActiveFunction(System.MulticastDelegate Activated)
    {
        mActivated = Activated;
    }
    ICallable receiverActivated;

    /// <summary>
    /// Called from DrawItem after the description is drawn; each non-null callback receives this
    /// menu as its only argument.
    /// </summary>
    void DrawInterface()
    {
        if (null != mActivated)
        {
            mActivated.DynamicInvoke(this);
        }
        if (false == RuntimeServices.EqualityOperator(receiverActivated, null))
        {
            receiverActivated.Call(new object[] { this });
        }
    }
}
