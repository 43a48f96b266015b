/*
 * Shows one mail message inside a scroll view and reacts to clicks on its sender and its action
 * link. setData fills the header from a message table, loads the player seed and asks Message.view
 * for the body, passing resultFunc as the callback. resultFunc sizes the body and then adds either
 * an action button or a link below it inside messageComponent, and finally re-lays out the scroll
 * view. Clicking the sender name requests that user's info, and successGetUserInfor turns the
 * reply into a profile popup, using the seed stored by setData to work out diplomacy.
 */
using System.Collections;
using UnityEngine;
using Boo.Lang;
using fortress;

[System.Serializable]
public class InboxObj : UIObject
{
    // Title.
    public Label labelDate;
    public Label iconEnvelope;
    public Button userName;
    public Label messageToOrFrom;
    public Label messageSubject;
    
    // Message Content
    public Label messageBody;
    
    // Divide Line
    public Label divideline1;
    
    public Button actionBtn;
    public Linker linker;
    // The Scroll View
    public ScrollView scrollView;

    public ComposedUIObj messageComponent;
    public ComposedUIObj titleComponent;

    private string g_name;
    private int g_type;
    private string g_subject;
    private int _MessageType;
    private int g_userId;
    /// <summary>
    /// Player seed captured in setData; allianceDiplomacy reads it, so setData must run before a
    /// profile lookup.
    /// </summary>
    private HashObject seed;
    private bool isSystemUser;
    /// <summary>
    /// Body text kept for the Content property; empty until resultFunc runs.
    /// </summary>
    private string content = string.Empty;
    
    // 跳转站位符
    private string urlPrefix = "url:";

    public override void Init()
    {
        divideline1.Init();
        labelDate.Init();
        iconEnvelope.Init();
        userName.Init();
        scrollView.Init();
        messageToOrFrom.Init();
        messageSubject.Init();
        
        messageBody.Init();
        // Caps the body label at 2000 characters.
        messageBody.maxChar = 2000;
        content = string.Empty;
        
        userName.rect.width = 500;
    }

    public override int Draw()
    {
        // Only the scroll view is drawn; the group makes its coordinates relative to this object's
        // rect.
        GUI.BeginGroup(rect);
        scrollView.Draw();
        GUI.EndGroup();
        
        return 0;
    }
    
    public override void Update()
    {
        scrollView.Update();
    }
    
    private void handleProfile()
    {
        // System senders and messages without a user id (g_userId is 0) open no profile.
        if (isSystemUser || g_userId == 0) // System User.
            return;
        Alliance.getInstance().reqGetUserGeneralInfo(g_userId, successGetUserInfor);
    }

    //显示玩家资料弹出框
    private void successGetUserInfor(GeneralUserInfoVO _data)
    {
        // Copies the parsed fields into a UserDetailInfo; userId and allianceId are read again
        // straight from the raw data, and the popup is marked as opened from mail.
        ITileInfoPopUp.DetailInfo detailInfo = parseDataToDetailInfo(_data.rawData);
        UserDetailInfo userDetail = new UserDetailInfo();
        userDetail.userId = Global.INT32(_data.rawData["userId"]);
        userDetail.userName = detailInfo.userName;
        userDetail.userLevel = detailInfo.userLevel;
        userDetail.might = detailInfo.might;
        userDetail.allianceName = detailInfo.allianceName;
        userDetail.allianceDip = detailInfo.allianceDip;
        userDetail.desc = detailInfo.desc;
        userDetail.race = detailInfo.userRace;
        userDetail.allianceId = Global.INT32(_data.rawData["allianceId"]);
        userDetail.viewFrom = UserDetailInfo.ViewFromMail;
        userDetail.glory = string.Empty + _data.gloryValue;

        MenuMgr.instance.PushMenu("PlayerProfile", userDetail, "trans_pop");
    }

    private ITileInfoPopUp.DetailInfo parseDataToDetailInfo(HashObject _data)
    {
        ITileInfoPopUp.DetailInfo infoData = new ITileInfoPopUp.DetailInfo();

        HashObject response = _data;
        // Any missing name, might or title becomes "---" instead of failing.
        infoData.tileUserId = System.Convert.ToString(response["userId"].Value);
        if (response["name"] != null)
        {
            infoData.userName = System.Convert.ToString(response["name"].Value);
        }
        else
        {
            infoData.userName = "---";
        }

        if (response["might"] != null)
        {
            infoData.might = response["might"].Value + string.Empty;
        }
        else
        {
            infoData.might = "---";
        }

        if (response["title"] != null)
        {
            infoData.userLevel = response["title"].Value + string.Empty;
        }
        else
        {
            infoData.userLevel = "---";
        }

        // An absent or zero allianceId shows "---" for both the alliance name and the diplomacy.
        if (response["allianceId"] != null && Global.INT32(response["allianceId"]) != 0)
        {
            infoData.allianceName = System.Convert.ToString(response["allianceName"].Value);
            infoData.allianceDip = allianceDiplomacy(Global.INT32(response["allianceId"]));
        }
        else
        {
            infoData.allianceName = "---";
            infoData.allianceDip = "---";
        }
        infoData.userRace = Global.INT32(response["race"]);

        return infoData;
    }

    private string allianceDiplomacy(int allianceId)
    {
        // Starts as neutral and is changed only by a match; the own alliance id returns friendly
        // without checking the lists.
        string diplomacy = Data.getArString("Alliance.relationNeutral");

        if (allianceId != 0 && seed["allianceDiplomacies"] != null
            && seed["allianceDiplomacies"]["allianceId"] != null)
        {
            if (allianceId == Global.INT32(seed["allianceDiplomacies"]["allianceId"]))
            {
                diplomacy =  Data.getArString("Alliance.relationFriendly");
            }
            else
            {
                HashObject allianceEntry = null;
                // The four lists are checked in order, and each match overwrites the last one, so
                // later lists win; an id found in both friendly and friendlyToYou, for example,
                // ends as pending. A break leaves only the current list.
                object[] items = Global.GetObjectValues(seed["allianceDiplomacies"]["friendly"]);
                for (int index = 0; index < items.Length; index++)
                {
                    allianceEntry = items[index] as HashObject;

                    if (allianceId == Global.INT32(allianceEntry["allianceId"]))
                    {
                        diplomacy = Data.getArString("Alliance.relationFriendly");
                        break;
                    }
                }

                items = Global.GetObjectValues(seed["allianceDiplomacies"]["hostile"]);
                for (int index = 0; index < items.Length; index++)
                {
                    allianceEntry = items[index] as HashObject;

                    if (allianceId == Global.INT32(allianceEntry["allianceId"]))
                    {
                        diplomacy = Data.getArString("Alliance.relationHostile");
                        break;
                    }
                }

                items = Global.GetObjectValues(seed["allianceDiplomacies"]["friendlyToThem"]);
                for (int index = 0; index < items.Length; index++)
                {
                    allianceEntry = items[index] as HashObject;

                    if (allianceId == Global.INT32(allianceEntry["allianceId"]))
                    {
                        diplomacy = Data.getArString("Alliance.statusPending");
                        break;
                    }
                }

                items = Global.GetObjectValues(seed["allianceDiplomacies"]["friendlyToYou"]);
                for (int index = 0; index < items.Length; index++)
                {
                    allianceEntry = items[index] as HashObject;

                    if (allianceId == Global.INT32(allianceEntry["allianceId"]))
                    {
                        diplomacy = Data.getArString("Alliance.statusPending");
                        break;
                    }
                }
            }
        }
        return diplomacy;
    }

    public virtual void setData(object _data)
    {
        string msgType = null;

        // Clears the previous message's parts before the new body and button are added in
        // resultFunc.
        messageComponent.clearUIObject();

        seed = GameMain.instance().getSeed();

        Hashtable messageObj = _data as Hashtable;
        g_type = Global.INT32(messageObj["type"]);
        g_name = (string)messageObj["name"];
        g_subject = (string)messageObj["subject"];
        isSystemUser = Boo.Lang.Runtime.RuntimeServices.UnboxBoolean(messageObj["isSystemUser"]);
        
        // 1 invitation
        _MessageType = Global.INT32(messageObj["messageType"]);
        // Message type 1 gets the invitation icon and invite-settings button text; every other
        // type gets the mail icon and a generic action text.
        if (_MessageType == 1)
        {
            iconEnvelope.mystyle.normal.background = Resources.Load("Textures/UI/decoration/Invitations_icon", typeof(Texture2D)) as Texture2D;
            actionBtn.txt = Data.getArString("Alliance.InviteSettings");
        }
        else
        {
            iconEnvelope.mystyle.normal.background = Resources.Load("Textures/UI/decoration/fuction_icon_Mail2_big", typeof(Texture2D)) as Texture2D;
            actionBtn.txt = Data.getArString("Common.ClickToAction");
        }
        
        // A missing or falsy userId becomes 0, which disables handleProfile.
        if (Boo.Lang.Runtime.RuntimeServices.ToBool(messageObj["userId"]))
            g_userId = Global.INT32(messageObj["userId"]);
        else
            g_userId = 0;
        
        // Only the inbox type reads "From" and uses the inbox cache; any other type is treated as
        // outbox.
        if (g_type == EmailMenu.INBOX_TYPE)
        {
            messageToOrFrom.txt = Data.getArString("Common.From") + ":  ";
            msgType = MessageCacheType.inbox.ToString();
        }
        else
        {
            messageToOrFrom.txt = Data.getArString("Common.To") + ":  ";
            msgType = MessageCacheType.outbox.ToString();
        }
        
        labelDate.txt = Global.DateTime(Global.INT64(messageObj["date"]));
        
        messageSubject.txt = g_subject;
        // Blank until resultFunc supplies the text.
        messageBody.txt = string.Empty;
        
        userName.txt = g_name;
        userName.OnClick = handleProfile;
        
        scrollView.MoveToTop();
        
        // The isSys flag is passed along with the cache type and message id.
        Message.getInstance().view(msgType, Global.INT32(messageObj["messageId"]), new DelegateCallable(resultFunc), Boo.Lang.Runtime.RuntimeServices.UnboxBoolean(messageObj["isSys"]));
    }

    void resultFunc(HashObject _data)
    {
        messageBody.txt = (string)_data["messageBody"].Value;
        content = (string)_data["messageBody"].Value;
        
        // The height comes from the body style wrapped to the label's width, so long text gives a
        // taller label and a taller scroll area.
        int contentHeight = (int)messageBody.mystyle.CalcHeight(new GUIContent(_data["messageBody"].Value as string),messageBody.rect.width);
        messageBody.rect.height = contentHeight;
        
        // 加入 MessageContent.
        messageComponent.addUIObject(messageBody);
        messageComponent.rect.height = contentHeight;

        // invitation type
        if (Global.INT32(_data["isInvitation"]) != 0 || _MessageType == 1)
        {
        	// Auto align
        	FontMgr.SetStyleFont(actionBtn.mystyle, FontType.Black);
        	// The button is sized to its text plus 30 px across and 50 px down, and placed right
        	// below the body; with the body at y 0 and 200 px tall it starts at y 200.
        	Vector2 btnSize = actionBtn.mystyle.CalcSize(new GUIContent(actionBtn.txt));
        	actionBtn.rect = new Rect(messageBody.rect.x,messageBody.rect.y+contentHeight,btnSize.x + 30, btnSize.y + 50);
        	// Add to messageComponent
        	messageComponent.addUIObject(actionBtn);
        	// Grows the scrollable content to the button's bottom edge.
        	messageComponent.rect.height = actionBtn.rect.y + actionBtn.rect.height;
        	
        	actionBtn.OnClick = handleClickAction;
        }
        //older code assumes destination must be non-empty string
        else if (_data["destination"] != null && !Equals(_data["destination"].Value, string.Empty))
        {
            // Both fields are cast to string; the link is only built when destination is
            // non-empty.
            string destination = (string)_data["destination"].Value;
            string displayTxt = (string)_data["displayTxt"].Value;
            LinkUI(destination, displayTxt);
            
        	// The link sits 30 px below the body; with the body at y 0 and 200 px tall it starts
        	// at y 230, and the content height becomes 230 plus the link height.
        	linker.rect = new Rect(messageBody.rect.x+0,messageBody.rect.y+contentHeight+30,linker.rect.width,linker.rect.height);
            messageComponent.addUIObject(linker);
            
            messageComponent.rect.height = linker.rect.y + linker.rect.height;
        }
        
        // Runs last so the scroll view lays out the heights set above.
        scrollView.AutoLayout(); 
    }

    /// <summary>
    /// 设置控件
    /// </summary>
    /// <param name="destination">跳转链接ID或网站路径</param>
    /// <param name="displayTxt">显示的文字</param>
    private void LinkUI(string destination, string displayTxt)
    {
        // URL
        if (destination.StartsWith(urlPrefix))
        {
            // Strips the prefix, so "url:example.org" opens "example.org"; any other destination
            // is passed unchanged as an in-game link id.
            destination = destination.Substring(urlPrefix.Length);
            linker.setUrlLinker(displayTxt, destination);
        }
        // Common Linker (Inner Function)
        else
        {
            linker.setInnerLinker(displayTxt, destination);
        }
    }

    private void OpenPlayerSetting()
    {
        // Opens the settings menu, switches it to its ID tab and stores the current time in ticks.
        MenuMgr.instance.SwitchMenu("PlayerSetting", null, "trans_pop");
        PlayerSetting playerSettingMenu = MenuMgr.instance.GetMenu("PlayerSetting") as PlayerSetting;
        playerSettingMenu.SwitchToPrivetorID();
        ((Data)Datas.instance()).setLastPrivetorIdTime(System.DateTime.Now.Ticks);
    }
    
    private void handleClickAction()
    {
        // Invitations open the user settings menu on tab 0, and other messages open the alliance
        // screen.
        if (_MessageType == 1)
        {
            var data = new Boo.Lang.Hash();
            data.Add("barIndex", 0);
            object sendData = data;
            MenuMgr.getInstance().PushMenu("UserSettingMenu", sendData);
        }
        else
        {
            MenuMgr.getInstance().MainChrom.openAlliance();
        }
    }
    
    /// <summary>
    /// Body text of the last message whose callback has run.
    /// </summary>
    public virtual string Content
    {
        get
        {
            return content;
        }
    }
}
