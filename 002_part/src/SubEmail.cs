/*
 * Drives the mail screens: a shared reader base that pages through message headers by type and
 * index, an inbox reader and a report reader built on it, a compose screen and a detail popup.
 * When a reader is pushed, the base reads type and index from the parameter, marks that header
 * read through EmailMenu and binds the button handlers. The subclasses then fetch the header from
 * Message and hand it to their content object. Paging moves g_index with wraparound, and each
 * subclass refetches the header after the base call. Server and dialog callbacks reach these
 * handlers through CallableAction, which wraps plain delegates as ICallable.
 */
using UnityEngine;
using System;
using System.Collections;
using Boo.Lang;
using fortress;

/// <summary>
/// Base for the single-message readers. It holds the current header, its type and index, and the
/// other party's id, and shares navigation, block and reply behaviour. Subclasses fill g_header and
/// override the delete, forward, accept and refuse hooks.
/// </summary>
[System.Serializable]
public class BaseSubEmail : SubMenu
{
    
    public Button btnPre;
    
    public Button btnNext;
    
    public Button btnDelete;
    
    public Button btnBlock;
    
    public Button btnReply;
    
    public Button btnAccept;
    
    public Button btnRefuse;
    
    public Button btnInviteBlock;
    
    /// <summary>
    /// A value of 1 marks an alliance invitation. DrawItem then shows accept, refuse and
    /// invite-block in place of delete, reply, block and forward. Init resets it to 0, and the
    /// inbox reader sets it from the header's messageType.
    /// </summary>
    protected int _MessageType = 0;
    
    public Button btnFwd;
    
    /// <summary>
    /// Header of the message now shown. Reply, block and delete read fields from it, so a subclass
    /// must assign it in OnPush before those buttons are used.
    /// </summary>
    protected HashObject g_header;
    
    /// <summary>
    /// Position within the headers of type g_type. The paging methods keep it in the range 0 to
    /// count minus 1 by wrapping.
    /// </summary>
    protected int g_index;
    
    protected int g_type;
    
    private int g_originalTopY = 40;
    
    private int g_btnTopWight = 50;
    
    private int g_btnTopHeight = 50;
    
    private int g_originalBottomY = 880;
    
    private int g_btnBottomWight = 70;
    
    private int g_btnBottomHeight = 60;
    
    protected object seed;
    
    protected object arString;
    
    /// <summary>
    /// Id of the other party in the message, or 0 when none is known. handleBlock compares it with
    /// the current user's id.
    /// </summary>
    protected int g_userId = 0;
    
    protected string g_messageId;
    
    /// <summary>
    /// Set by deleteMessage and cleared on every push, so handleBackBtn resets the list's page info
    /// only after a delete in this session.
    /// </summary>
    private bool g_hasDeleteMessage;
    /// <summary>
    /// Initializes the always-present buttons directly. It pins the title bar to the top-left
    /// corner and starts in the ordinary (non-invitation) message mode.
    /// </summary>
    public override void  Init()
    {
        ((SimpleUIObj)(btnPre)).Init();
        ((SimpleUIObj)(btnNext)).Init();
        ((SimpleUIObj)(btnDelete)).Init();
        ((SimpleUIObj)(btnBlock)).Init();
        // Forward, reply and invitation buttons are optional per screen, so each is initialized
        // only when its Unity reference is assigned.
        if ((btnFwd))
        {
            ((SimpleUIObj)(btnFwd)).Init();
        }
        if ((btnReply))
        {
            ((SimpleUIObj)(btnReply)).Init();
        }
        if ((btnAccept))
        {
            ((SimpleUIObj)(btnAccept)).Init();
        }
        if ((btnRefuse))
        {
            ((SimpleUIObj)(btnRefuse)).Init();
        }
        if ((btnInviteBlock))
        {
            ((SimpleUIObj)(btnInviteBlock)).Init();
        }
        ((SimpleUIObj)(btnBack)).Init();
        titleBack.spt = TextureMgr.instance().BackgroundSpt();
        titleBack.rect = titleBack.spt.GetTileRect("title_bar");
        titleBack.name = "title_bar";
        // Rect is a struct, so the copy is changed and then written back to titleBack.rect.
        Rect titleRect = titleBack.rect;
        titleRect.x = 0;
        titleRect.y = 0;
        titleBack.rect = titleRect;
        _MessageType = 0;
    }
    
    /// <summary>
    /// Pops back to the list, first resetting its page info when a message was deleted while this
    /// reader was open.
    /// </summary>
    private void  handleBackBtn()
    {
        if (g_hasDeleteMessage)
        {
            EmailMenu.getInstance().resetPageInfor();
        }
        EmailMenu.getInstance().PopSubMenu();
    }
    
    
    /// <summary>
    /// Opens the compose screen prefilled with the sender's display name and a reply subject. For
    /// example, subject "Hello" becomes the localized Common.Rep text, then ":", then "Hello".
    /// </summary>
    protected virtual void handleReplyBtn()
    {
        var msgHash = new Hash();
        msgHash.Add("name", g_header["displayName"].Value);
        msgHash.Add("subject", fortress.Data.getArString("Common.Rep") + ":" +g_header["subject"].Value);
        System.Object param =msgHash;
        EmailMenu.getInstance().clickCompose(param);
    }
    
    /// <summary>
    /// Back and paging buttons always draw. Delete and reply are hidden for invitations.
    /// Report-type messages show neither the invitation buttons nor block and forward.
    /// </summary>
    public override void  DrawItem()
    {
        btnBack.Draw();
        btnPre.Draw();
        btnNext.Draw();
        if (_MessageType != 1)
        {
            btnDelete.Draw();
        }
        
        if ((btnReply) && _MessageType != 1)
        {
            btnReply.Draw();
        }
        if (g_type != EmailMenu.REPORT_TYPE)
        {
            if (_MessageType == 1)
            {
                btnAccept.Draw();
                btnRefuse.Draw();
                btnInviteBlock.Draw();
            }
            else
            {
                btnBlock.Draw();
                btnFwd.Draw();
            }
        }
    }
    
    public override void  DrawBackground()
    {
    }
    
    /// <summary>
    /// The bottom toolbar is anchored to a 960-high layout: its y is 960 minus its height, so a
    /// 100-high bar sits at y 860. The metal frame is drawn 10 units above bgStartY.
    /// </summary>
    public override void  DrawTitle()
    {
        titleBack.Draw();
        DrawMiddleBg();
        frameTop.rect = new Rect(0, bgStartY - 10, frameTop.rect.width, frameTop.rect.height);
        frameTop.Draw(true);
        bgBottomBodyPic.rect = new Rect(0, 960 - bgBottomBodyPic.rect.height, bgBottomBodyPic.rect.width, bgBottomBodyPic.rect.height);
        bgBottomBodyPic.Draw(true);
    }
    
    /// <summary>
    /// Advances one message and wraps past the end. With 5 headers, index 4 becomes 5 and then 0.
    /// It marks the new header read but does not fetch it; overriding subclasses do that after
    /// calling this.
    /// </summary>
    protected virtual void  nextEmail()
    {
        g_index++;
        int allHeaderDataLength = Message.getInstance().getHeadersCount(g_type);
        if (g_index >= allHeaderDataLength)
        {
            g_index = 0;
        }
        else if (g_index < 0)
        {
            g_index = allHeaderDataLength - 1;
        }
        EmailMenu.getInstance().setEmailItemRead(g_type, g_index);
    }
    
    /// <summary>
    /// Steps back one message and wraps at the start: with 5 headers, index 0 becomes -1 and then
    /// 4. If the list is now empty, for example after a delete, the reader resets the list paging
    /// and closes instead.
    /// </summary>
    protected virtual void  preEmail()
    {
        g_index--;
        int allHeaderDataLength = Message.getInstance().getHeadersCount(g_type);
        if (allHeaderDataLength == 0)
        {
            EmailMenu.getInstance().resetPageInfor();
            EmailMenu.getInstance().PopSubMenu();
            return;
        }
        // An index beyond a shrunken list wraps to the first message.
        if (g_index >= allHeaderDataLength)
        {
            g_index = 0;
        }
        else if (g_index < 0)
        {
            g_index = allHeaderDataLength - 1;
        }
        EmailMenu.getInstance().setEmailItemRead(g_type, g_index);
    }
    
    /// <summary>
    /// Flags the session as having deleted a message, then moves to the previous message.
    /// </summary>
    private void  deleteMessage()
    {
        g_hasDeleteMessage = true;
        preEmail();
    }
    
    private void backToMenu()
    {
        EmailMenu.getInstance().PopSubMenu();
    }
    
    /// <summary>
    /// Runs the base pop first, then has EmailMenu refresh its tips and alerts.
    /// </summary>
    public override void  OnPop()
    {
        base.OnPop();
        EmailMenu.getInstance().resetTipAndAlert();
    }

    /// <summary>
    /// Loads the backgrounds and reads type and index from the parameter. It marks that message
    /// read and binds every button's text and handler. Subclasses call this first so g_type and
    /// g_index are set before they fetch the header.
    /// </summary>
    public override void  OnPush(System.Object param)
    {
        Texture2D spt = (Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/background/ui_paper_bottom");
        bgMiddleBodyPic.spt = SELSARENSprite.CreatSprite(spt, (TextAsset)null);
        bgMiddleBodyPic.rect = bgMiddleBodyPic.spt.GetTileRect("ui_paper_bottom");
        bgMiddleBodyPic.name = "ui_paper_bottom";
        // Number of middle tiles needed to cover the rect height. Height 800 with 100-high tiles
        // gives (799/100)+1 = 8.99, which truncates to 8; height 801 gives 9.
        repeatTimes = (int)((((rect).height - 1) / bgMiddleBodyPic.rect.height) + 1);
        
        frameTop.spt = TextureMgr.instance().BackgroundSpt();
        frameTop.rect = frameTop.spt.GetTileRect("frame_metal_top");
        frameTop.name = "frame_metal_top";
        
        bgBottomBodyPic.spt = TextureMgr.instance().BackgroundSpt();
        // The tile rect is read from titleBack's sprite, which Init also took from BackgroundSpt.
        bgBottomBodyPic.rect = titleBack.spt.GetTileRect("tool bar_bottom");
        bgBottomBodyPic.name = "tool bar_bottom";
        // Any parameter that is not a Hashtable is read as a HashObject; both must carry "type"
        // and "index".
        if (param is Hashtable)
        {
            g_type = Global.INT32(((param as Hashtable))["type"]);
            g_index = Global.INT32(((param as Hashtable))["index"]);
        }
        else
        {
            g_type = Global.INT32(((param as HashObject))["type"]);
            g_index = Global.INT32(((param as HashObject))["index"]);
        }
        // Opening a message marks it read immediately, and the paging methods do the same for each
        // message they land on.
        EmailMenu.getInstance().setEmailItemRead(g_type, g_index);
        g_hasDeleteMessage = false;
        ((SimpleUIObj)(btnDelete)).txt = fortress.Data.getArString("Common.Delete");
        ((SimpleUIObj)(btnBlock)).txt = fortress.Data.getArString("Common.Block");
        if ((btnFwd))
        {
            ((UIObject)(btnFwd)).OnClick = new System.Action(Forward);
            ((SimpleUIObj)(btnFwd)).txt = fortress.Data.getArString("MessagesModal.FWD");
        }
        if ((btnReply))
        {
            ((SimpleUIObj)(btnReply)).txt = fortress.Data.getArString("Common.Reply");
            ((UIObject)(btnReply)).OnClick = new System.Action(handleReplyBtn);
        }
        ((UIObject)(btnBlock)).OnClick = new System.Action(handleBlock);
        ((UIObject)(btnDelete)).OnClick = new System.Action(handleDelete);
        ((UIObject)(btnBack)).OnClick = new System.Action(handleBackBtn);
        ((UIObject)(btnNext)).OnClick = new System.Action(nextEmail);
        ((UIObject)(btnPre)).OnClick = new System.Action(preEmail);
        if ((btnAccept))
        {
            ((SimpleUIObj)(btnAccept)).txt = fortress.Data.getArString("Alliance.InviteAccept");
            ((UIObject)(btnAccept)).OnClick = new System.Action(OnAccept);
        }
        if ((btnRefuse))
        {
            ((SimpleUIObj)(btnRefuse)).txt = fortress.Data.getArString("Alliance.InviteRefuse");
            ((UIObject)(btnRefuse)).OnClick = new System.Action(OnRefuse);
        }
        // The invite-block button reuses handleBlock, so it blocks the inviting user with the same
        // confirmation flow.
        if ((btnInviteBlock))
        {
            ((SimpleUIObj)(btnInviteBlock)).txt = fortress.Data.getArString("Alliance.InviteBlock");
            ((UIObject)(btnInviteBlock)).OnClick = new System.Action(handleBlock);
        }
    }
    
    protected virtual void handleDelete()
    {
    }
    
    protected virtual void Forward()
    {
    }
    
    protected virtual void OnAccept()
    {
    }
    
    protected virtual void OnRefuse()
    {
    }
    
    /// <summary>
    /// Does nothing when the other party is the current user. Otherwise it shows a confirmation
    /// dialog whose confirm action runs sureToBlockUser.
    /// </summary>
    protected virtual void handleBlock()
    {
        if (g_userId == ((fortress.Data)Datas.instance()).tvuid())
        {
            return;
        }
        ConfirmDialog configData = MenuMgr.getInstance().getConfirmDialog();
        configData.setLayout(600, 360);
        configData.setTitleY(60);
        configData.setContentRect(70, 140, 0, 260);
        configData.setDefaultButtonText();
        MenuMgr.getInstance().PushConfirmDialog(fortress.Data.getArString("Common.BlockUser"), string.Empty, new CallableAction(sureToBlockUser), null);
    }
    
    private void  sureToBlockUser()
    {
        // Sends the block request with the message id, user id and display name; on success,
        // successBlock runs.
        UserSetting.getInstance().BlockUser(g_messageId, g_userId, g_header["displayName"].Value as string, new CallableAction(successBlock), null);
    }
    
    /// <summary>
    /// After a block, it closes this reader, shows a toast and pops the top menu. It then resets
    /// both the list's page info and its current page, because the blocked user's messages may
    /// change the list.
    /// </summary>
    protected virtual void  successBlock(System.Object data)
    {
        EmailMenu.getInstance().PopSubMenu();
        MenuMgr.instance.PushMessage(fortress.Data.getArString("ToastMsg.BlockSuccess"));
        MenuMgr.instance.PopMenu(string.Empty);
        EmailMenu.getInstance().resetPageInfor();
        EmailMenu.getInstance().resetMessageCurPage();
    }
    
    /// <summary>
    /// Body text used by Forward; empty here, and the inbox reader returns its shown content.
    /// </summary>
    protected virtual string GetDetailContent()
    {
        return string.Empty;
    }
    
    /// <summary>
    /// Invitation buttons are enabled only when the message is in the inbox; in other boxes they
    /// draw disabled.
    /// </summary>
    protected virtual void UpdateButtonState()
    {
        if (_MessageType == 1)
        {
            btnAccept.EnableBlueButton(g_type == EmailMenu.INBOX_TYPE);
            btnRefuse.EnableBlueButton(g_type == EmailMenu.INBOX_TYPE);
            btnInviteBlock.EnableBlueButton(g_type == EmailMenu.INBOX_TYPE);
        }
    }
}

/// <summary>
/// Compose screen that wraps a ComposeObj. The reply and forward handlers push it with a hash of
/// name, subject and optionally messageBody, which setData uses to prefill the fields.
/// </summary>
[System.Serializable]
public class SubEmailCompose : SubMenu
{
    
    public ComposeObj composeObject;
    public override void  Init()
    {
        composeObject.Init();
        // After a successful send, sendMailSuccess refreshes the outbox.
        composeObject.setSeccessFunc(new CallableAction(sendMailSuccess));
        ((SimpleUIObj)(btnBack)).Init();
        ((UIObject)(btnBack)).OnClick = new System.Action(handleBackBtn);
    }
    
    public override void  DrawItem()
    {
        
        composeObject.Draw();
        btnBack.Draw();
    }
    
    /// <summary>
    /// Clears the compose keyboard before the base pop.
    /// </summary>
    public override void  OnPop()
    {
        composeObject.clearKeyboard();
        base.OnPop();
    }
    
    public override void  Update()
    {
        base.Update();
        composeObject.Update();
    }
    
    public override void  DrawTitle()
    {
        titleBack.Draw();
        DrawMiddleBg();
        // With bgStartY set to 85 in OnPush, the frame draws at y 83, two units above the body.
        frameTop.rect = new Rect(0, bgStartY - 2, frameTop.rect.width, frameTop.rect.height);
        frameTop.Draw(true);
    }
    
    public override void  OnPush(System.Object _param)
    {
        // Cleared before base.OnPush so the base push runs with the flag already false.
        setDefautlFrame = false;
        base.OnPush(_param);
        ((SimpleUIObj)(btnBack)).txt = fortress.Data.getArString("Common.Back");
        bgStartY = 85;
        Texture2D spt = (Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/background/ui_paper_bottom");
        bgMiddleBodyPic.spt = SELSARENSprite.CreatSprite(spt, (TextAsset)null);
        bgMiddleBodyPic.rect = bgMiddleBodyPic.spt.GetTileRect("ui_paper_bottom");
        bgMiddleBodyPic.name = "ui_paper_bottom";
        frameTop.spt = TextureMgr.instance().BackgroundSpt();
        frameTop.rect = frameTop.spt.GetTileRect("frame_metal_top");
        Rect frameRect = frameTop.rect;
        // This y is overwritten by DrawTitle each frame, which places the frame at bgStartY - 2.
        frameRect.y = 80;
        frameTop.rect = frameRect;
        frameTop.name = "frame_metal_top";
        titleBack.spt = TextureMgr.instance().BackgroundSpt();
        titleBack.rect = titleBack.spt.GetTileRect("title_bar");
        Rect titleRect = titleBack.rect;
        titleRect.x = 0;
        titleRect.y = 0;
        titleBack.rect = titleRect;
        titleBack.name = "title_bar";
        repeatTimes = (int)((((rect).height - 1) / bgMiddleBodyPic.rect.height) + 1);
        
        bgBottomBodyPic.spt = TextureMgr.instance().BackgroundSpt();
        bgBottomBodyPic.rect = titleBack.spt.GetTileRect("tool bar_bottom");
        bgBottomBodyPic.name = "tool bar_bottom";
        // The message field is initialized before setData so the prefilled body lands in a ready
        // control.
        composeObject.txtMessage.Init();
        composeObject.setData(_param);
    }
    
    private void  sendMailSuccess()
    {
        // Re-downloads the outbox and, once that finishes, resets the list's page info so the sent
        // mail shows.
        Message.getInstance().DownLoadOutboxs(new CallableAction(EmailMenu.getInstance().resetPageInfor));
    }
    
    private void handleBackBtn()
    {
        EmailMenu.getInstance().PopSubMenu();
    }
}

/// <summary>
/// Popup that shows one message's details. OnPush hands the parameter to the detail object, closing
/// pops this menu by name, and popping clears the detail object's components.
/// </summary>
[System.Serializable]
public class SubEmailDetail : PopMenu
{
    
    public NewDetailObj detailObject;
    public override void  Init()
    {
        base.Init();
        ((UIObject)(btnClose)).OnClick = new System.Action(handleBack);
        detailObject.Init();
    }
    
    public override void  DrawItem()
    {
        
        backLabel.Draw();
        detailObject.Draw();
    }
    
    private void  handleBack()
    {
        MenuMgr.getInstance().PopMenu("SubEmailDetail");
    }
    
    public override void  OnPush(System.Object param)
    {
        detailObject.setData(param);
    }
    
    public override void  OnPop()
    {
        detailObject.clearComponent();
    }
    
    /// <summary>
    /// Only the detail object is updated; the base Update is not called.
    /// </summary>
    public override void  Update()
    {
        detailObject.Update();
    }
}

/// <summary>
/// Inbox and sent-mail reader. It derives the sender or recipient, the system flag and the message
/// type from the header. It handles delete, reply, forward, block and alliance-invitation accept or
/// refuse.
/// </summary>
[System.Serializable]
public class SubEmailInbox : BaseSubEmail
{
    
    public InboxObj inboxObject;
    /// <summary>
    /// True when the header's isSys is 1. Reply, block, accept and refuse are refused for such
    /// messages.
    /// </summary>
    private bool g_isSystemUser = false;
    public override void  Init()
    {
        base.Init();
        inboxObject.Init();
    }
    
    public override void  DrawItem()
    {
        base.DrawItem();
        inboxObject.Draw();
    }
    
    public override void  OnPop()
    {
        base.OnPop();
        EmailMenu.getInstance().resetComponentsUnclicked();
    }
    
    /// <summary>
    /// Updates only the inbox object; the base Update is not called.
    /// </summary>
    public override void  Update()
    {
        inboxObject.Update();
    }
    
    /// <summary>
    /// Fetches the header at the current type and index and derives the fields the rest of the
    /// class reads. It then fills the inbox view and refreshes the invitation buttons. Every
    /// navigation path ends here so the state matches the shown message.
    /// </summary>
    protected virtual void setInboxViewData()
    {
        g_header = Message.getInstance().getMessageHeader(g_type, g_index);
        g_messageId = g_header["messageId"].Value as string;
        // Must follow the g_header assignment, because _OtheruserId reads the header's from or to
        // field.
        g_userId = _OtheruserId();
        g_isSystemUser = fortress.Global.INT32(g_header["isSys"]) == 1;
        _MessageType = fortress.Global.INT32(g_header["messageType"]);
        
        var data = new Hash();
        data.Add("type", g_type);
        data.Add("name", g_header["displayName"].Value);
        data.Add("subject", g_header["subject"].Value);
        data.Add("messageId", g_header["messageId"].Value);
        data.Add("userId", g_userId);
        data.Add("date", g_header["unixTime"].Value);
        data.Add("isSystemUser", g_isSystemUser);
        data.Add("isSys", g_header["isSys"].Value);
        // The raw header node is passed here, unlike the converted _MessageType.
        data.Add("messageType", g_header["messageType"]);

        Hash hash  = data;
        inboxObject.setData(hash);
        // Runs after _MessageType is set, because UpdateButtonState branches on it.
        this.UpdateButtonState();
    }
    
    /// <summary>
    /// The base reads g_type and g_index from the parameter, so it must run before the header is
    /// fetched.
    /// </summary>
    public override void  OnPush(System.Object param)
    {
        base.OnPush(param);
        setInboxViewData();
    }
    
    protected override void  nextEmail()
    {
        base.nextEmail();
        setInboxViewData();
    }
    
    protected override void  preEmail()
    {
        base.preEmail();
        // The base already closed the reader when the list is empty, so no header is fetched.
        if (Message.getInstance().getHeadersCount(g_type) == 0)
        {
            return;
        }
        setInboxViewData();
    }
    
    /// <summary>
    /// Report-type messages are ignored here. The message id is sent as a one-element array. Inbox
    /// messages use the system or ordinary delete call according to isSys, and every other type
    /// uses the outbox delete.
    /// </summary>
    protected override void  handleDelete()
    {
        
        if (g_type == EmailMenu.REPORT_TYPE)
        {
            return;
        }
        bool isSys = fortress.Global.INT32(g_header["isSys"]) == 1;

        UnityScript.Lang.Array array_messageIds = new UnityScript.Lang.Array();
        array_messageIds.Add(fortress.Global.INT32(g_header["messageId"].Value));
        if (g_type == EmailMenu.INBOX_TYPE)
        {
            if (isSys)
            {
                Message.getInstance().DeleteSysMessages(array_messageIds, new CallableAction(successDeleteFunc));
            }
            else
            {
                Message.getInstance().DeleteInboxMessages(array_messageIds, new CallableAction(successDeleteFunc));
            }
        }
        else
        {
            Message.getInstance().DeleteOutboxMessages(array_messageIds, new CallableAction(successDeleteFunc));
        }
    }
    
    /// <summary>
    /// Closes the reader and tells the list that one message was removed so it can adjust its page.
    /// </summary>
    private void  successDeleteFunc()
    {
        EmailMenu.getInstance().PopSubMenu();
        EmailMenu.getInstance().changePageWhenDelMessage(1);
    }
    
    /// <summary>
    /// Accepts the invitation to the header's fromAllianceId. On success, the invitation message is
    /// deleted through handleDelete.
    /// </summary>
    protected virtual void  RealAccept()
    {
        Alliance.getInstance().DoAccept(g_userId, fortress.Global.INT32(g_header["fromAllianceId"]), new CallableAction( () => {
                   handleDelete();
               }));
    }
    
    private void  ShowAssign()
    {
        MenuMgr.getInstance().PushMenu("AssignLeaderMenu", null);
    }
    
    /// <summary>
    /// Dialog with Resign and Cancel; confirming opens AssignLeaderMenu.
    /// </summary>
    protected virtual void  ComfirmAssignLeader()
    {
        ConfirmDialog configData = MenuMgr.getInstance().getConfirmDialog();
        configData.setLayout(600, 540);
        configData.setTitleY(60);
        configData.setContentRect(70, 140, 0, 260);
        configData.setButtonText(fortress.Data.getArString("AllianceInfo.Resign"), fortress.Data.getArString("Common.Cancel"));
        MenuMgr.getInstance().PushConfirmDialog(fortress.Data.getArString("AllianceInfo.ResignDescription"), fortress.Data.getArString("AllianceInfo.LeaveAlliance"), new CallableAction(ShowAssign), null);
    }
    
    /// <summary>
    /// Ignored for system messages, an unknown sender or the user's own id. An invitation with no
    /// alliance, or from the alliance the user is already in, is just deleted. Otherwise a zero
    /// level from getMaxLevelForType(8) stops it with an error. A chancellor whose alliance has
    /// more than one member must assign a leader first. A user in another alliance confirms before
    /// RealAccept runs.
    /// </summary>
    protected override void  OnAccept()
    {
        
        if (g_isSystemUser || g_userId == 0 || g_userId == ((fortress.Data)Datas.instance()).tvuid())
        {
            return;
        }
        int fromAllianceId = fortress.Global.INT32(g_header["fromAllianceId"]);

        if (fromAllianceId == 0 || Alliance.getInstance().MyAllianceId == fromAllianceId)
        {
            handleDelete();
        }
        else
        {
            int maxEmbassyLevel = Building.instance().getMaxLevelForType(8);
            if (maxEmbassyLevel == 0)
            {
                ErrorMgr.instance().PushError(string.Empty, fortress.Data.getArString("Alliance.BuildAnEmbassy"));
                return;
            }
            if (Alliance.getInstance().IsChancellor() )
            {
                if (Alliance.getInstance().hasGetAllianceInfo)
                {
                    if (Alliance.getInstance().myAlliance != null && Alliance.getInstance().myAlliance.membersCount > 1)
                    {
                        ComfirmAssignLeader();
                        return;
                    }
                }
                else
                {
                    // Alliance info is requested and OnAccept is run again from the callback,
                    // which then takes the loaded branch above.
                    Alliance.getInstance().reqAllianceInfo(new CallableAction(OnAccept));
                    return;
                }
            }
            if (Alliance.getInstance().MyAllianceId != 0)
            {
                ConfirmDialog configData = MenuMgr.getInstance().getConfirmDialog();
                configData.setLayout(600, 380);
                configData.setTitleY(60);
                configData.setContentRect(70, 140, 0, 100);
                configData.setButtonText(fortress.Data.getArString("Common.Yes"), fortress.Data.getArString("Common.No"));
                // Confirming closes the dialog before accepting.
                MenuMgr.getInstance().PushConfirmDialog(fortress.Data.getArString("Alliance.AlreadyInAlliance"), string.Empty, new CallableAction(() => {
                    MenuMgr.instance.PopMenu(string.Empty);
                    RealAccept();
                }), null);
            }
            else
            {
                RealAccept();
            }
        }
    }
    
    /// <summary>
    /// Uses the same guards as OnAccept. A refusal is sent to the server only for an invitation
    /// from another alliance. In every case that passes the guards, the message is then deleted
    /// without waiting for the refusal's result.
    /// </summary>
    protected override void  OnRefuse()
    {
        if (g_isSystemUser || g_userId == 0 || g_userId == ((fortress.Data)Datas.instance()).tvuid())
        {
            return;
        }
        int fromAllianceId = fortress.Global.INT32(g_header["fromAllianceId"]);
        if (fromAllianceId == 0)
        {
            handleDelete();
        }
        else if (Alliance.getInstance().MyAllianceId == fromAllianceId)
        {
            handleDelete();
        }
        else
        {
            Alliance.getInstance().DoRefuse(g_userId, fortress.Global.INT32(g_header["fromAllianceId"]));
            handleDelete();
        }
    }
    
    /// <summary>
    /// Replies are refused with an error for system messages or when no other party is known.
    /// </summary>
    protected override void  handleReplyBtn()
    {
        if (g_isSystemUser || g_userId == 0)
        {
            ErrorMgr.instance().PushError(string.Empty, fortress.Data.getArString("MessagesModal.ActionNotAllowed"));
        }
        else
        {
            base.handleReplyBtn();
        }
    }
    
    /// <summary>
    /// Uses the same guard as reply; the base then also ignores the user's own id.
    /// </summary>
    protected override void  handleBlock()
    {
        if (g_isSystemUser || g_userId == 0)
        {
            ErrorMgr.instance().PushError(string.Empty, fortress.Data.getArString("MessagesModal.ActionNotAllowed"));
        }
        else
        {
            base.handleBlock();
        }
    }
    
    protected override string GetDetailContent()
    {
        return inboxObject.Content;
    }
    
    /// <summary>
    /// Builds a forward with an empty recipient, a subject of the FWD text, then ":", then the
    /// original subject, and a body of the localized prefix followed by the shown content.
    /// </summary>
    protected override void  Forward()
    {
        string thecontent = fortress.Data.getArString("MessagesModal.ForwardedMessage") + GetDetailContent();
        string fwd = fortress.Data.getArString("MessagesModal.FWD") + ":";
        var msgHash=new Hash();
        msgHash.Add("name", string.Empty);
        msgHash.Add("subject", fwd + g_header["subject"].Value);
        msgHash.Add("messageBody", thecontent);
        System.Object param = msgHash ;
        EmailMenu.getInstance().clickCompose(param);
    }
    
    /// <summary>
    /// The inbox uses fromUserId and sent mail uses toUserId. Any other type, or a missing field,
    /// gives 0, which disables reply, block, accept and refuse.
    /// </summary>
    private int _OtheruserId()
    {
        int _userId = 0;
        if (g_type == EmailMenu.INBOX_TYPE)
        {
            if (g_header["fromUserId"] != null)
            {
                _userId = fortress.Global.INT32(g_header["fromUserId"].Value);
            }
        }
        else if (g_type == EmailMenu.SENT_TYPE)
        {
            if (g_header["toUserId"] != null)
            {
                _userId = fortress.Global.INT32(g_header["toUserId"].Value);
            }
        }
        else
        {
            _userId = 0;
        }
        return _userId;
    }
}

/// <summary>
/// Report reader. Each report's gear data is parsed for both sides. When the report carries an
/// alliance-war animation, a replay button and a flashing frame replace the compose button.
/// </summary>
[System.Serializable]
public class SubEmailReport : BaseSubEmail
{
    
    public ReportObj reportObject;

    public Button btnCompose;
    
    public Button btnReplay;
    
    public Label lblFrame;
    
    /// <summary>
    /// Set by Parse from the report's anima_id and passed to the replay menu.
    /// </summary>
    public string allianceAnimationId;
    public override void  Init()
    {
        base.Init();
        reportObject.Init();
    }
    
    public override void  DrawItem()
    {
        base.DrawItem();
        reportObject.Draw();
        btnCompose.Draw();
        lblFrame.Draw();
        btnReplay.Draw();
    }
    
    public override void  Update()
    {
        reportObject.Update();
    }
    
    public override void  OnPop()
    {
        base.OnPop();
        reportObject.Clear();
        EmailMenu.getInstance().resetComponentsUnclicked();
    }
    
    /// <summary>
    /// Base first, so type and index are known. Visibility defaults are set, then the header is
    /// fetched and Parse may switch to the replay layout before the report view is filled.
    /// </summary>
    public override void  OnPush(System.Object param)
    {
        base.OnPush(param);
        ((SimpleUIObj)(btnCompose)).txt = fortress.Data.getArString("Common.Compose");
        ((UIObject)(btnCompose)).OnClick = new System.Action(handleCompose);
        btnCompose.SetVisible(true);
        
        ((SimpleUIObj)(btnReplay)).txt = fortress.Data.getArString("Battlepop.battlereplay");
        ((UIObject)(btnReplay)).OnClick = new System.Action(handleReplay);
        btnReplay.SetVisible(false);
        lblFrame.SetVisible(false);
        g_header = Message.getInstance().getMessageHeader(g_type, g_index);
        Parse(g_header);
        reportObject.setData(g_header);
    }
    
    /// <summary>
    /// Resets the button layout on every call, so paging from a war report to another report hides
    /// the replay controls. Side and enemy are complementary: side 0 parses the enemy as 1, and
    /// side 1 parses it as 0.
    /// </summary>
    private void  Parse(HashObject hash)
    {
        btnReplay.SetVisible(false);
        lblFrame.SetVisible(false);
        btnCompose.SetVisible(true);
        if (hash != null)
        {
            if (hash["boxContent"] != null && hash["side"] != null)
            {
                GearReport.Instance().ParseSelf(hash["boxContent"], fortress.Global.INT32(hash["side"]));
                GearReport.Instance().ParseEnemy(hash["boxContent"], 1 - fortress.Global.INT32(hash["side"]));
            }
            if (hash["boxContent"] != null && hash["boxContent"]["awar"] != null && hash["boxContent"]["anima_id"] != null)
            {
                // The replay layout is used only when boxContent has both awar and anima_id and
                // marchtype is 13.
                if (fortress.Global.INT32(hash["marchtype"]) == 13)
                {
                    // Concatenating string.Empty turns the node's value into the string the replay
                    // menu receives.
                    allianceAnimationId = hash["boxContent"]["anima_id"].Value + string.Empty;
                    btnReplay.SetVisible(true);
                    AlphaFlareAnim anim = AlphaFlareAnim.StartAnim(lblFrame, -1, null);
                    anim.UpperLimit = 0.8f;
                    lblFrame.SetVisible(true);
                    btnCompose.SetVisible(false);
                }
            }
        }
    }
    
    /// <summary>
    /// Refetches, reparses and redisplays the report the base paging moved to.
    /// </summary>
    protected override void  nextEmail()
    {   
        base.nextEmail();
        g_header = Message.getInstance().getMessageHeader(g_type, g_index);
        Parse(g_header);
        reportObject.setData(g_header);
    }
    
    private void  handleCompose()
    {
        EmailMenu.getInstance().handleCompose();
    }
    
    private void  handleReplay()
    {
        Global.Log(allianceAnimationId);
        MenuMgr.instance.PushMenu("AllianceWarReplayMenu", allianceAnimationId,"trans_immediate");
    }
    
    protected override void  preEmail()
    {
        base.preEmail();
        // The base already closed the reader when the list is empty, so no header is fetched.
        if (Message.getInstance().getHeadersCount(g_type) == 0)
        {
            return;
        }
        g_header = Message.getInstance().getMessageHeader(g_type, g_index);
        Parse(g_header);
        reportObject.setData(g_header);
    }
    
    /// <summary>
    /// Reports are deleted by their rid, not by messageId; the rid goes in a one-element array.
    /// </summary>
    protected override void  handleDelete()
    {
        UnityScript.Lang.Array array_rids = new UnityScript.Lang.Array();
        array_rids.push(g_header["rid"].Value);
        Message.getInstance().DeleteReportMessages(array_rids, new CallableAction(successDeleteFunc));
    }
    
    /// <summary>
    /// Closes the reader and tells the list that one report was removed.
    /// </summary>
    private void  successDeleteFunc()
    {
        EmailMenu.getInstance().PopSubMenu();
        EmailMenu.getInstance().changePageWhenDelMessage(1);
    }
}

/// <summary>
/// Adapts a .NET delegate to ICallable so it can serve as a callback. The parameterless form
/// discards the argument.
/// </summary>
internal sealed class CallableAction : ICallable
{
    private readonly System.Action<object> handler;

    public CallableAction(System.Action handler)
    {
        this.handler = arg => handler();
    }

    public CallableAction(System.Action<object> handler)
    {
        this.handler = handler;
    }

    public object Call(object[] args)
    {
        // Passes the first argument, or null when there are no arguments; any extra arguments are
        // ignored, and the result is always null.
        handler(args != null && args.Length > 0 ? args[0] : null);
        return null;
    }
}
