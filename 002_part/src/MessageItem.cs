/*
 * Renders one chat entry in a scrolling list and binds it to a row Hashtable of server chat data.
 * SetRowData must run before Draw. It resets the per-row flags, fills the three glory badges, sets
 * text, colours and icons by chat type, and computes the heights that Draw and the list rely on.
 * For most types it then calls HandleCoorInMsg, which turns "x,y" map coordinates in the message
 * into clickable buttons kept in coorInMsgBtns. Draw reads the flags left by SetRowData to choose
 * between the rule/award layout and the normal message layout. Clicks lead to a player profile, a
 * march, a campaign, a help request or the world map.
 */
using System;

using UnityEngine;
using Boo.Lang.Runtime;
using fortress;
using System.Collections;
using System.Collections.Generic;
using UnityScript.Lang;

[System.Serializable]
public partial class MessageItem : ListItem
{

  //-----------------------------------------
  //聊天界面下的各種聊天條目
  //-----------------------------------------
  public Label titleBg;
  public Label userName;
  public Label message;
  public Label time;
  public Label iconType;
  public Label alliance;
  public Label helpBg;
  public Button helpBtn;
  public Button answerBtn;
  public Button btnUserInfo;
  public Label iconRules;
  public Label chatRules;
  public Label bgChatRules;
  public SimpleButton btnBackground;
  public Label lineRule;
  /// <summary>
  /// SetRowData fills these three labels from gloryBadge, gloryBadge2 and gloryBadge3; Draw does
  /// not draw them directly, only gloryIcons.
  /// </summary>
  public Label g_Badge;
  public Label g_Badge2;
  public Label g_Badge3;
  public ComposedUIObj gloryIcons;
  public GUIStyle mystyle;
  //-- texture (繪製普通聊天訊息條目icon)
  public Texture2D picGlobal;
  /// <summary>
  /// changeIconForAlliance picks one of these by alliance title number, with picAlliance as the
  /// fallback; picGlobal marks the connect notice in "globle" rows and picWhisper marks whisper and
  /// noUser rows.
  /// </summary>
  public Texture2D picAlliance;
  public Texture2D picWhisper;
  public Texture2D picChancellor;
  public Texture2D picViceChancellor;
  public Texture2D picOfficer;
  public Texture2D picDefenseMinister;
  public Texture2D picDeputyDefenseMinister;
  //-- members
  string allianceName;
  /// <summary>
  /// userId and allianceId are only assigned when the row carries a truthy value, so a row without
  /// them keeps the values of the row this item showed before.
  /// </summary>
  int allianceId,userId;
  /// <summary>
  /// chatType is the row's "type", replaced by "alc_rq_answer" when additionalInfo says so; the
  /// type property exposes it.
  /// </summary>
  string chatUserName, chatType;
  public Color colorException;
  /// <summary>
  /// SetRowData clears all four at its start and sets at most the ones its chat type needs; Draw
  /// reads them to choose which parts to draw.
  /// </summary>
  bool g_isChatRules, g_isAllianceRequest, g_isAllianceBoss,g_isException;
  /// <summary>
  /// Not cleared at the start of SetRowData: each listed chat type except rule and award assigns
  /// it, so an unlisted type keeps the previous row's value.
  /// </summary>
  bool canClickChatItem;
  bool isDisplayAllianceName;
  /// <summary>
  /// SetRowData sets this to true on every call, so a SetBeClick(false) only holds if it is called
  /// after SetRowData.
  /// </summary>
  bool g_isPrivateEdit;
  public Button coorInMsgBtn;
  /// <summary>
  /// Maps each cloned coordinate button to its map coordinate; HandleCoorInMsg destroys and
  /// rebuilds the entries on each call, and Draw draws every key.
  /// </summary>
  public Dictionary<Button,Vector2>coorInMsgBtns = new Dictionary<Button, Vector2>();
  /// <summary>
  /// The "data" table of an hConfirm row; handleHelp reads its fields and hands the same table to
  /// ChatMenu.giveHelpSuccess.
  /// </summary>
  Hashtable helpInfor;
  [System.NonSerialized]
  static private Color colorRace1Name = Global.RGB(71, 51, 44);
  [System.NonSerialized]
  static private Color colorRace1Message = Global.RGB(99,79,61);
  [System.NonSerialized]
  static private Color colorRace2Name = Global.RGB(71, 51, 44);
  [System.NonSerialized]
  static private Color colorRace2Message = Global.RGB(99, 79, 61);
  [System.NonSerialized]
  static private Color colorSelfName = Global.RGB(0,77,68);
  [System.NonSerialized]
  static private Color colorSelfMessage = Global.RGB(0,107,86);
  [System.NonSerialized]
  static private Color colorNormalName = Global.RGB(60, 53, 38);
  [System.NonSerialized]
  static private Color colorNormalMessage = Global.RGB(134, 67, 0);
  [System.NonSerialized]
  static private Color colorWhisperName = Global.RGB(107, 35, 133);
  [System.NonSerialized]
  static private Color colorWhisperMessage = Global.RGB(129, 35, 156);
  [System.NonSerialized]
  static private Color colorOtherName=new Color(0.51f, 0.263f, 0.0f, 1.0f);
  [System.NonSerialized]
  static private Color colorOtherMessage=new Color(0.569f, 0.388f, 0.082f, 1.0f);
  [System.NonSerialized]
  static private Color colorRequest=Global.RGB(132, 40, 40);
  [System.NonSerialized]
  static private Color colorNoUser= new Color(0.49f,0.49f,0.49f,1.0f);
  
  /// <summary>
  /// Everything is drawn inside GUI.BeginGroup(rect), so every child rect is relative to this
  /// item's top-left corner; EndGroup must stay paired with it. It always returns 0.
  /// </summary>
  public override int Draw()
  {
    GUI.BeginGroup(rect);
    // Rule and award rows use only the icon, text, background, click area and divider line laid
    // out in SetRowData.
    if (g_isChatRules)
    {
      bgChatRules.Draw();
      iconRules.Draw();
      chatRules.Draw();
      btnBackground.Draw();
      lineRule.Draw();
    }
    else
    {
      titleBg.Draw();
      if (isDisplayAllianceName)
        alliance.Draw();
      // Exception rows draw no type icon.
      if (!g_isException)
        iconType.Draw();
      helpBg.Draw();
      helpBtn.Draw();
      userName.Draw();
      time.Draw();
      message.Draw();
      gloryIcons.Draw();
      // Coordinate buttons are drawn after the message so they sit over the coloured coordinate
      // text.
      foreach (KeyValuePair<Button,Vector2> keyValue in coorInMsgBtns)
        keyValue.Key.Draw();

      // Alliance requests get the answer and user-info buttons, alliance boss posts only the
      // answer button, and every other row gets the full-row btnBackground, which opens the
      // sender's profile.
      if (g_isAllianceRequest)
      {
        answerBtn.Draw();
        btnUserInfo.Draw();
      }
      else if (g_isAllianceBoss){
        answerBtn.Draw();
      }
      else
      {
        btnBackground.Draw();
      }
    }
    GUI.EndGroup();
    return 0;
  }

  virtual public string type
  {
    get
    {
      return chatType;
    }
  }

  virtual public int uid
  {
    get
    {
      return userId;
    }
  }

  /// <summary>
  /// The checks run in order. When clicks are disabled, nothing happens at all. Otherwise the
  /// on-screen keyboard is deactivated even for rows that cannot be clicked. Only clickable rows
  /// then close the input box and open the PlayerProfile menu for this row's user, marked as viewed
  /// from chat.
  /// </summary>
  void handleClick()
  {
    if (g_isPrivateEdit == false)
      return;
      
    if(InputText.getKeyBoard() != null)
      InputText.getKeyBoard().active = false;

    if(!canClickChatItem)
      return;
      
    InputBox.OutInputBox_OnPop();

    UserDetailInfo detailInfo = new UserDetailInfo();
    detailInfo.userId = userId;
    detailInfo.userName = chatUserName;
    detailInfo.allianceId = allianceId;
    detailInfo.viewFrom = UserDetailInfo.ViewFromChat;
    MenuMgr.instance.PushMenu("PlayerProfile", detailInfo, "trans_pop");
  }


  /// <summary>
  /// Sends six values from helpInfor in this order: inviterId, cityId, type, dataId, dataLv and
  /// dataType. When the reply's ok is true, the chat menu is told the help was given. The callback
  /// reads the helpInfor field when the reply arrives, so it sees whatever row is bound at that
  /// time.
  /// </summary>
  void handleHelp()
  {
    /**
     * <inviterId, cityId, type, dataId, dataLv, requestUid, isBegin>
      Type:  
          1  -> building
          2  -> tech
      */
    UnityNet.reqGiveHelp( new UnityScript.Lang.Array(helpInfor["inviterId"], helpInfor["cityId"], helpInfor["type"], helpInfor["dataId"], helpInfor["dataLv"], helpInfor["dataType"] )
                         , delegate (HashObject result) {
                             if(RuntimeServices.ToBool(result["ok"].Value))
                               (MenuMgr.getInstance().getChatMenu() as ChatMenu).giveHelpSuccess(helpInfor);
                         }
                         , null
                         );
  }

  // 控制是否允許點擊。
  public virtual void SetBeClick(bool bClick)
  {
    g_isPrivateEdit = bClick;
  }

  /// <summary>
  /// The row is read as a Hashtable of chat fields. Flags, click handlers, badge tiles, message
  /// geometry and the answer button are reset first, so nothing from the row this item showed
  /// before leaks in. Then the chat-type switch fills the content, and the shared layout code at
  /// the end sizes the row, except for rule and award rows, which return early.
  /// </summary>
  public override void SetRowData(object data)
  {
    //初始化聯盟榮譽
    gloryIcons.Init();
    
    Hashtable row = data as Hashtable;
    
    // This is the current player's id; comparing it with userId decides self colours and blocks
    // clicking one's own messages.
    int id = Datas.instance().tvuid();
    Vector2 sizeBound;
    btnBackground.OnClick = new Action(handleClick);
    btnUserInfo.OnClick = new Action(handleClick);
    g_isChatRules = false;
    g_isException = false;
    g_isAllianceRequest = false;
    isDisplayAllianceName = false;
    g_isAllianceBoss = false;
    g_isPrivateEdit = true;
    gloryIcons.SetVisible(true);
    // A missing gloryBadge hides the whole badge strip. When only gloryBadge2 or gloryBadge3 is
    // missing, the strip stays visible and that slot falls back to the empty icon at half alpha.
    if(row["gloryBadge"] == null)
      gloryIcons.SetVisible(false);
    string gloryBadge = (row["gloryBadge"] == null) ? "" : (row["gloryBadge"] + "");
    string gloryBadge2 = (row["gloryBadge2"] == null) ? "" : (row["gloryBadge2"] + "");
    string gloryBadge3 = (row["gloryBadge3"] == null) ? "" : (row["gloryBadge3"] + "");
    
    // A badge is drawn as a sprite tile only when its name is non-empty and the tile exists;
    // otherwise it shows the empty-glory texture at alpha 0.5.
    if (gloryBadge != string.Empty && TextureMgr.instance().IsTileExist(gloryBadge))
    {
      g_Badge.TileName = gloryBadge;
      g_Badge.tile.spt = TextureMgr.instance().FetchSpriteByImageName(gloryBadge);
      g_Badge.useTile = true;
      g_Badge.alpha=1;
    }
    else
    {
      g_Badge.useTile = false;
      g_Badge.mystyle.normal.background = (Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/decoration/glory_empty_icon");
      g_Badge.alpha=0.5f;
    }
    if (gloryBadge2 != string.Empty && TextureMgr.instance().IsTileExist(gloryBadge2))
    {
      g_Badge2.TileName = gloryBadge2;
      g_Badge2.tile.spt = TextureMgr.instance().FetchSpriteByImageName(gloryBadge2);
      g_Badge2.useTile = true;
      g_Badge2.alpha=1;
    }
    else
    {
      g_Badge2.useTile = false;
      g_Badge2.mystyle.normal.background = (Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/decoration/glory_empty_icon");
      g_Badge2.alpha=0.5f;
    }
    if (gloryBadge3 != string.Empty && TextureMgr.instance().IsTileExist(gloryBadge3))
    {
      g_Badge3.TileName = gloryBadge3;
      g_Badge3.tile.spt = TextureMgr.instance().FetchSpriteByImageName(gloryBadge3);
      g_Badge3.useTile = true;
      g_Badge3.alpha=1;
    }
    else
    {
      g_Badge3.useTile = false;
      g_Badge3.mystyle.normal.background = (Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/decoration/glory_empty_icon");
      g_Badge3.alpha=0.5f;
    }
    
    // Missing or falsy user fields leave userId and chatUserName unchanged from the previous row.
    if (RuntimeServices.ToBool(row["userid"]))
    {
      userId = Global.INT32(row["userid"]); 
    }
    if (RuntimeServices.ToBool(row["username"]))
    {
      chatUserName = (string)row["username"];
    }

    // The alliance name is shown only when the row has a truthy allianceID and allianceName
    // differs from the empty string.
    if (RuntimeServices.ToBool(row["allianceID"]))
    {
      allianceId = Global.INT32(row["allianceID"]);
      if (!RuntimeServices.EqualityOperator(row["allianceName"], string.Empty))
      {
        alliance.txt = row["allianceName"] + "";
        isDisplayAllianceName = true;
      }
      else
      {
        isDisplayAllianceName = false;
      }
    }
    else
    {
      isDisplayAllianceName = false;
    }

    helpBtn.SetVisible(false);
    helpBg.SetVisible(false);
    // These are the default message position and width. The boss, request, fInitiate and hConfirm
    // cases narrow or shift them, so the reset keeps one row's layout from carrying into the next.
    message.rect.x = 24;
    message.rect.width = 518;
    bool canClickHelpBtn = false;
    chatType = (string)row["type"];
    // An additionalInfo of "alc_rq_answer" overrides the row's own type.
    if ( row.ContainsKey("additionalInfo") && RuntimeServices.EqualityOperator(row["additionalInfo"], "alc_rq_answer"))
      chatType = "alc_rq_answer";
    // For the player's own messages, their current race replaces the row's race; race is only
    // passed on to changeIconForRace in the "globle" case.
    int race = Util.ToInt32(row["race"]);
    if (userId == id)
      race = Datas.instance().getRaceId();

    answerBtn.SetVisible(false);

    switch (chatType)
    {
      // The message must contain a ':'. The part before the first ':' is the title number sent to
      // CampaignMenu, and the part after it is shown, e.g. "3:Gather now" gives title 3 and text
      // "Gather now"; with "3:a:b" only "a" is shown.
      case "alliance_boss":
        g_isAllianceBoss = true;
        answerBtn.SetVisible(true);
        answerBtn.txt = Data.getArString("Common.Help");
        isDisplayAllianceName = true;
        alliance.txt = Data.getArString("Common.InviteAlliance");
        message.rect.x = 120;
        message.rect.width = 420;
        userName.txt = (string)row["username"];
        time.txt = (string)row["time"];
        string postLeaderStr = Global.GetString(row["message"]);
        string[] postLeaderArr = postLeaderStr.Split(':');
        int postLeaderTitle = Global.INT32(postLeaderArr[0]);
        string postLeaderMessage = Global.GetString(postLeaderArr[1]);
        message.txt = postLeaderMessage;
        changeIconForAlliance(row["title"].ToString());
        canClickChatItem = false;
        if (userId != id)
          changeTextColor(colorRequest, colorRequest);
        else
          changeTextColor(colorSelfName, colorSelfMessage);
        // The delegate captures the local postLeaderTitle, so each row's button keeps its own
        // title.
        answerBtn.OnClick = (Action)delegate
                            {
                              MenuMgr.instance.PushMenu("CampaignMenu",postLeaderTitle, "trans_immediate");
                            };
        break;
      // Shown under the generic alliance name with no badges and no answer button. Its OnClick is
      // replaced by an empty delegate so a handler from an earlier row cannot fire.
      case "alc_rq_answer":
        userName.txt = Data.getArString("Common.Alliance");
        gloryIcons.SetVisible(false);
        time.txt = (string)row["time"];
        message.txt = (string)row["message"];
        changeIconForAlliance(row["title"].ToString());
        canClickChatItem = true;
        if (userId != id)
          changeTextColor(colorRequest, colorRequest);
        else
          changeTextColor(colorSelfName, colorSelfMessage);
        answerBtn.SetVisible(false);
        isDisplayAllianceName = false;
        alliance.txt = string.Empty;
        answerBtn.OnClick = (Action)delegate
                            {
                            };
        break;
      // requestType 1 is labelled as a resource request, and any other value as a reinforcement
      // request.
      case "alliance_req":
        g_isAllianceRequest = true;
        userName.txt = (string)row["username"];
        time.txt = (string)row["time"];
        message.txt = (string)row["message"];
        message.rect.x = 120;
        message.rect.width = 420;
        changeIconForAlliance(row["title"].ToString() );
        canClickChatItem = true;
        if (userId != id)
          changeTextColor(colorRequest, colorRequest);
        else
          changeTextColor(colorSelfName, colorSelfMessage);

        answerBtn.SetVisible(true);
        answerBtn.txt = Data.getArString("Common.Help");
        isDisplayAllianceName = true;
        if(Global.INT32(row["requestType"]) == 1)		//援助申請
          alliance.txt = Data.getArString("Alliance.ResourceRequest");
        else
          alliance.txt = Data.getArString("Alliance.ReinforceRequest");

        // The delegate holds the row table itself, so coordinates, request id and resources are
        // read when the button is clicked, not when the row is bound.
        answerBtn.OnClick = (Action)delegate
                            {
                              int posX = Global.INT32(row["requestX"]);	
                              int posY = Global.INT32(row["requestY"]);	
                              // requestId is read as a 64-bit value and narrowed to int for the
                              // march menu.
                              int requestId = (int)Global.INT64(row["requestId"]);	
                              
                              // A missing requestType falls into the troop branch, which sends
                              // march type 2 with no resource fields.
                              if(row["requestType"] != null && Global.INT32(row["requestType"]) == 1)
                              {
                                MenuMgr.instance.PushMenu("MarchMenu", new Boo.Lang.Hash {
                                                                       { "x", posX},
                                                                       { "y", posY},
                                                                       { "type", 1},
                                                                       { "requestUser",row["username"]},
                                                                       { "requestId", requestId},
                                                                       { "res", row["res"]},
                                                                       { "resArr", row["resArr"]}
                                                                       }, "trans_pop");
                              }
                              else
                              {
                                MenuMgr.instance.PushMenu("MarchMenu", new Boo.Lang.Hash {
                                                       { "x", posX},
                                                       { "y", posY},
                                                       { "type", 2},	//部隊援助
                                                       { "requestUser",row["username"]},
                                                       { "requestId", requestId}
                                                       }, "trans_pop");
                              }
                                
                            };
        break;
      // Only the message colour is set here; the name keeps whatever colour the shared label style
      // had last.
      case "fInitiate":
        helpBg.SetVisible(true);
        canClickChatItem = false;
        message.rect.x = 100;
        userName.txt = (string)row["username"];
        message.txt = (string)row["message"];
        time.txt = (string)row["time"];

        iconType.mystyle.normal.background = picAlliance;
        message.mystyle.normal.textColor = colorSelfMessage;
        break;
      // The row's "data" table supplies the inviter and the item to help with. The message is at
      // least 70 high because canClickHelpBtn is set.
      case "hConfirm":
        helpBtn.SetVisible(true);
        helpBg.SetVisible(true);
        message.rect.x = 120;
        message.rect.width = 300;
        canClickHelpBtn = true;
        canClickChatItem = false;
        helpInfor = (Hashtable)row["data"];

        userName.txt = (string)helpInfor["inviterName"];
        string strbuilding = null;

        /**
         * <inviterId, cityId, type, dataId, dataLv, requestUid, isBegin>
          Type:  
              1  -> building
              2  -> tech
          */
        if (RuntimeServices.EqualityOperator(helpInfor["type"], "1"))
        {
          strbuilding = Data.getArString("buildingName.b" + helpInfor["dataType"]);
          message.txt = Data.getArString("AllianceHelp.PleaseHelpMe",helpInfor["dataLv"],Data.getArString("buildingName.b" + helpInfor["dataType"]));
        }
        else if (RuntimeServices.EqualityOperator(helpInfor["type"], "2"))
        {
          strbuilding = Data.getArString("techName.t" + helpInfor["dataType"]);
          message.txt = Data.getArString("AllianceHelp.PleaseHelpMe",helpInfor["dataLv"],Data.getArString("techName.t" + helpInfor["dataType"]));
        }
        time.txt = (string)row["time"];
        
        helpBtn.OnClick = new Action(handleHelp);
        helpBtn.txt = Data.getArString("Common.Help");
        
        iconType.mystyle.normal.background = picAlliance;
        message.mystyle.normal.textColor = colorSelfMessage;
        break;
  
      //系统规则提示
      case "rule":
        {
          // The text is measured with mystyle in the normal font, because mystyle's font is
          // switched again later for names.
          FontMgr.SetStyleFont(mystyle, FontType.FONT_NORMAL);
          mystyle.wordWrap = true;
          
          g_isChatRules = true;
          iconRules.rect = new Rect( 30, 0, 118, 119 );
          iconRules.useTile = true;
          iconRules.tile.spt = TextureMgr.instance().ElseIconSpt();
          iconRules.tile.name = "ui_chat_npc";
          chatRules.txt = Data.getArString("Chat.ChatRules") + ":" + Data.getArString("Chat.Rules");
          chatRules.mystyle.normal.textColor = colorOtherName;
          // The taller of icon and text sets the background and row height, and the shorter one is
          // centred. For example, with text 80 high against the 119-pixel icon: background 119,
          // row 131, text y (119-80)/2 = 19.5, line y 124.
          float height = mystyle.CalcHeight(new GUIContent(chatRules.txt), chatRules.rect.width);
          chatRules.rect.height = height;
          if(iconRules.rect.height >= height)
          {
            bgChatRules.rect.height = iconRules.rect.height;
            rect.height = iconRules.rect.height + 12;
            chatRules.rect.y = (iconRules.rect.height - height) / 2;
            lineRule.rect.y = iconRules.rect.y + iconRules.rect.height + 5;
          }
          else
          {
            bgChatRules.rect.height = height;
            rect.height = height + 12;
            iconRules.rect.y = (height - iconRules.rect.height) / 2;
            lineRule.rect.y = chatRules.rect.y + height + 5;
          }
          isDisplayAllianceName = false;
          // Returning here skips the coordinate handling and the shared height code; coordinate
          // buttons from an earlier row stay in coorInMsgBtns, but the rules layout in Draw does
          // not draw them.
          return;
        }
      // 禮物訊息圖框
      case "award":
        {
          FontMgr.SetStyleFont(mystyle, FontType.FONT_NORMAL);
          mystyle.wordWrap = true;
          
          g_isChatRules = true;
          // Same layout as the rule case with a 100-pixel item icon at y 5. When the icon is
          // taller, 22 is added instead of 12: text 60 high gives background 100, row 122, text y
          // 20, line y 110.
          iconRules.rect = new Rect( 38, 5, 100, 100 );
          iconRules.useTile = true;
          iconRules.tile.spt = TextureMgr.instance().ItemSpt();
          iconRules.tile.name = MyItems.GetItemTileName(Global.INT32(row["itemId"]));
          chatRules.txt = (string)row["message"];
          chatRules.mystyle.normal.textColor = colorException;
          float height = mystyle.CalcHeight(new GUIContent(chatRules.txt), chatRules.rect.width);
          chatRules.rect.height = height;
          if(iconRules.rect.height >= height)
          {
            bgChatRules.rect.height = iconRules.rect.height;
            rect.height = iconRules.rect.height + 22;
            chatRules.rect.y = (iconRules.rect.height - height) / 2;
            lineRule.rect.y = iconRules.rect.y + iconRules.rect.height + 5;
          }
          else
          {
            bgChatRules.rect.height = height;
            rect.height = height + 12;
            iconRules.rect.y = (height - iconRules.rect.height) / 2;
            lineRule.rect.y = chatRules.rect.y + height + 5;
          }
          isDisplayAllianceName = false;
          return;
        }
  
      // The message is the unreachable target's name followed by the localised not-online text,
      // all in grey and not clickable.
      case "noUser": //系统信息
        userName.txt = (string)row["username"];
        time.txt = string.Empty;
        message.txt = row["to"] + " " + Data.getArString("Chat.NotOnline");
        canClickChatItem = false;
        isDisplayAllianceName = false;

        iconType.mystyle.normal.background = picWhisper;
        changeTextColor(colorNoUser, colorNoUser);
        break;
        
      case "exception":
        g_isException = true;
        canClickChatItem = false;
        isDisplayAllianceName = false;
        // A missing or empty time falls back to the current time.
        if(row["time"] == null || RuntimeServices.EqualityOperator(row["time"], string.Empty))
          time.txt = Global.timeFormatExceptDate(GameMain.unixtime());
        else
          time.txt = (string)row["time"];
        userName.txt = Data.getArString((string)row["username"]);
        // The row's message is used as an error code key. When the lookup yields exactly
        // "Error.err_Chat.ExceptionMessage", the generic Chat.ExceptionMessage text replaces it.
        string errMsg = Data.getArString("Error.err_" + row["message"].ToString());
        if(errMsg == "Error.err_Chat.ExceptionMessage")
          errMsg = Data.getArString("Chat.ExceptionMessage");
        message.txt = errMsg;
        userName.mystyle.normal.textColor = colorException;
        message.mystyle.normal.textColor = colorException;
        break;
        
      case "globle": //世界频道
        userName.txt = (string)row["username"];
        time.txt = (string)row["time"];
        message.txt = (string)row["message"];
        changeIconForRace(race);
        // changeIconForRace above clears the icon first, so the server's connect notice ends up
        // with picGlobal and the current time.
        if (message.txt==Data.getArString("Chat.ConnectOK") && userName.txt==Data.getArString("Chat.ExceptionName"))
        {
          time.txt = Global.timeFormatExceptDate(GameMain.unixtime());
          iconType.mystyle.normal.background = picGlobal;
        }
        if (userId != id)
        {
          changeTextColor(colorNormalName, colorNormalMessage);
          canClickChatItem = true;
        }
        else
        {
          changeTextColor(colorSelfName, colorSelfMessage);
          canClickChatItem = false;
        }
        break;
      case "whisper": //私聊
        isDisplayAllianceName = false;
        // The whisper target comes from "privateuserName" when Data.bChatSocket is true, and from
        // "to" otherwise.
        if(Data.bChatSocket == true)
          userName.txt = row["username"] + " [" + Data.getArString("Common.WhisperTo") +" " + row["privateuserName"] + "]";
        else
          userName.txt = row["username"] + " [" + Data.getArString("Common.WhisperTo") +" " + row["to"] + "]";
        time.txt = (string)row["time"];
        message.txt = (string)row["message"];

        iconType.mystyle.normal.background = picWhisper;
        changeTextColor(colorWhisperName, colorWhisperMessage);
        //当自己发的新诵时不能点击
        if(userId == id){
          canClickChatItem = false;}
        else{
          canClickChatItem = true;}
        
        break;
      case "alliance": //聯盟
      case "officer":	//聯盟官員
        isDisplayAllianceName = false;
        userName.txt = (string)row["username"];
        time.txt = (string)row["time"];
        message.txt = (string)row["message"];
        changeIconForAlliance(row["title"].ToString());
        if (userId != id)
        {
          changeTextColor(colorNormalName, colorNormalMessage);
          canClickChatItem = true;
        }
        else
        {
          changeTextColor(colorSelfName, colorSelfMessage);
          canClickChatItem = false;
        }
        break;
    }//end of: switch segment
    
    // 過濾官方自爆訊息。
    if(message.txt == Data.getArString("Chat.ConnectOK") && userName.txt == Data.getArString("Chat.ExceptionName"))
      canClickChatItem = false;

    // The name is measured in the system font. The message starts 15 pixels below the name and the
    // help background 10 above the message. For example, with name y 5 and height 20, the message
    // sits at y 40 and helpBg at y 30.
    FontMgr.SetStyleFont(mystyle, FontType.FONT_SYSTEM);
    mystyle.wordWrap = true;
    
    float userNameHeight = mystyle.CalcHeight(new GUIContent(userName.txt), userName.rect.width);
    userName.rect.height = userNameHeight;

    message.rect.y = userName.rect.y + userName.rect.height + 15;
    helpBg.rect.y = message.rect.y - 10;
    
      // The glory badges are placed 6 pixels right of the name's measured text width.
      sizeBound = mystyle.CalcSize(new GUIContent(userName.txt) );
      gloryIcons.rect.x = userName.rect.x + sizeBound.x + 6;

    // The font must be switched back before HandleCoorInMsg, since that method lays out coordinate
    // pieces with mystyle.
    FontMgr.SetStyleFont(mystyle, FontType.FONT_NORMAL);
    mystyle.wordWrap = true;

    HandleCoorInMsg(message.txt);
    // This measures message.txt after HandleCoorInMsg may have rewritten it with colour tags.
    float messageHeight = mystyle.CalcHeight(new GUIContent(message.txt), message.rect.width);
      
    // For example, measured height 40 gives message height 50, or 70 for hConfirm rows; helpBg is
    // then 10 taller, and the row height adds 10 below the message.
    message.rect.height = messageHeight+10;
    if(canClickHelpBtn && message.rect.height < 70)
      message.rect.height = 70;
    helpBg.rect.height = message.rect.height + 10;
    rect.height = message.rect.y + message.rect.height + 10;
    btnBackground.rect.height = message.rect.y + message.rect.height;
    // For rows that cannot be clicked, the pressed background is made equal to the normal one, so
    // pressing shows no change.
    if(!canClickChatItem)
      btnBackground.mystyle.active.background = btnBackground.mystyle.normal.background;
  }

  /// <summary>
  /// The pattern only matches "x,y" (ASCII or full-width comma) bounded by a space or the ends of
  /// the text, which is why SplitCoorInMsg pads coordinates first. Old clones are destroyed before
  /// new ones are built, and hidden messages get no buttons.
  /// </summary>
  void HandleCoorInMsg(string messageTxt)
  {
    string COORD_FORMAT = @"((?<= )|^)\d+(,|，)\d+((?= )|$)";
    foreach (Button oldCoorBtn in coorInMsgBtns.Keys)
      GameObject.Destroy(oldCoorBtn.gameObject);
    coorInMsgBtns.Clear();
    if (message.isVisible())
    {
      messageTxt = SplitCoorInMsg(messageTxt);
      List<GUIWordWrapHelper.StrPieceInfo> strPiecesTexturePos = GUIWordWrapHelper.GetStrPieceRenderRect(mystyle, message.rect.width, messageTxt, COORD_FORMAT);
      
      //回頭找，才不會改變原本字串的位置。
      for (int i = strPiecesTexturePos.Count - 1; i >= 0; --i)
      {
        // Pieces containing an ASCII comma split on it; otherwise they split on the full-width
        // comma.
        string splitTxt = (strPiecesTexturePos[i].text.Contains(",") == false ? "，" : ",");
        string[] coordArr = strPiecesTexturePos[i].text.Split(splitTxt[0]);
        int coordX;
        int coordY;
        //XY必須是Int。
        //Regex不支援C#數字中加入千分為符號的特性(例如:要求數字之間不能有',')
        //目前設計是當 '1000000000000,1000000000000' 這串會被判斷為Int
        //所以先用長度過濾巨大的數字。
        if(coordArr[0].Length > 15 || coordArr[1].Length > 15)
          continue;
        // For example, "12,34" becomes a button for (12,34), while "0,5" or "900,10" fall outside
        // 1 to 800 and stay plain text.
        coordX = Global.INT32(coordArr[0]);
        coordY = Global.INT32(coordArr[1]);
        //座標必須在遊戲地圖範圍內。
        if(coordX < 1 || coordX  > 800 || coordY < 1 || coordY > 800)
          continue;
        GameObject coorBtnClone = (GameObject)GameObject.Instantiate(coorInMsgBtn.gameObject);//clone是因為 instantiate會跳警告。
        coorBtnClone.transform.parent = this.transform;
        Button coorBtn = coorBtnClone.GetComponent<Button>();
        coorBtn.txt = "________________________________";                //新增原字串10倍長以上，避免多行的座標重疊Button面積也會亂掉。
        // The button starts at the piece's render position, offset by the message origin and
        // pulled back by the button padding. Its width is the piece's text width plus left and
        // right padding, and its height is 30 plus top and bottom padding.
        coorBtn.rect = new Rect(strPiecesTexturePos[i].renderPos.x + message.rect.x - coorInMsgBtn.mystyle.padding.left,
                                strPiecesTexturePos[i].renderPos.y + message.rect.y - coorInMsgBtn.mystyle.padding.top,
                                mystyle.CalcSize(new GUIContent(strPiecesTexturePos[i].text)).x + coorInMsgBtn.mystyle.padding.left + coorInMsgBtn.mystyle.padding.right,
                                30+coorInMsgBtn.mystyle.padding.bottom+coorInMsgBtn.mystyle.padding.top
                                );//原本寫死的按鈕高度為30。
        // Dictionary keys are fresh clones, so a duplicate key cannot occur here; entries from
        // earlier calls are destroyed and removed at the start of this method.
        coorInMsgBtns.Add(coorBtn,new Vector2(coordX,coordY) );
        // The closing tag goes after endPos, the piece's last character, and is inserted before
        // the opening tag so startPos still points at the same character. For example, "go 12,34"
        // with startPos 3 and endPos 7 becomes "go <color=#2c70ae>12,34</color>".
        messageTxt = messageTxt.Insert(strPiecesTexturePos[i].endPos + 1, "</color>");
        messageTxt = messageTxt.Insert(strPiecesTexturePos[i].startPos, "<color=#2c70ae>");
      }

      // The tagged text replaces the label's text, and SetRowData measures this text for the
      // message height.
      message.txt = messageTxt;
      // Handlers are attached after the loop to every entry in the dictionary; each closure copies
      // its own Vector2 so clicks do not share one coordinate.
      foreach (var coorBtnValuePair in coorInMsgBtns)
      {
        Vector2 coorBtnValue = coorBtnValuePair.Value;
        coorBtnValuePair.Key.OnClick = (Action)delegate () {
          JumpToMapView((int)coorBtnValue.x, (int)coorBtnValue.y);
        };
      }
    }
  }

  // Stands each coordinate of the text ("x,y", with an ASCII or a full-width comma) apart from the
  // text it touches with a space, so that HandleCoorInMsg finds it as a word of its own: "at(12,34)"
  // becomes "at( 12,34 )".
  string SplitCoorInMsg(string messageTxt)
  {
    // Null or empty text is returned unchanged.
    if (string.IsNullOrEmpty(messageTxt))
      return messageTxt;
    return System.Text.RegularExpressions.Regex.Replace(messageTxt, @"\d+(,|，)\d+", delegate(System.Text.RegularExpressions.Match m)
    {
      int end = m.Index + m.Length;
      return (m.Index > 0 && messageTxt[m.Index - 1] != ' ' ? " " : string.Empty) + m.Value
        + (end < messageTxt.Length && messageTxt[end] != ' ' ? " " : string.Empty);
    });
  }

/// <summary>
/// Moves the world map to the coordinate, then pops menus back to MainChrom.
/// </summary>
void JumpToMapView(int coordX, int coordY)
{ 
  GameMain.instance().gotoMap(coordX, coordY);
  MenuMgr.instance.pop2Menu("MainChrom");
}

  /// <summary>
  /// 聯盟榮譽處理。
  ///     change
  /// </summary>
  /// <param name="title"></param>
  public virtual void changeIconForAlliance(string title)
  {
    // The title text is read as an integer by Global.INT32 and handed to the int overload.
    int titlenumber = Global.INT32(title);
    changeIconForAlliance(titlenumber);
  }

  /*
   * 在這裡統一處理跟icon有關的變更
   */
  static public Texture2D GetIconForRace(int RaceId)
  {
    // Loads the race-specific version of the icon_Race48 texture for RaceId.
    return TextureConfig.instance().LoadLocalRaceTexture("icon_Race48", RaceId);
  }

  /// <summary>
  /// 獲取聊天文字種族顏色
  /// </summary>
  /// <param name="RaceId"></param>
  /// <returns></returns>
  static public Color GetColorForRace(int RaceId)
  {
    // Returns colorNormalName for every RaceId; the whisper and self variants below likewise
    // return one colour whatever the id.
    Color result = colorNormalName;
    if (RaceId == 2)
      result = colorNormalName;
    else
      result = colorNormalName;
    return result;
  }
  static public Color GetColorForWhisper(int RaceId)
  {
    Color result = colorWhisperName;
    if (RaceId == 2)
      result = colorWhisperName;
    else
      result = colorWhisperName;
    return result;
  }
  static public Color GetColorForSelf(int RaceId)
  {
    Color result = colorSelfName;
    if (RaceId == 2)
      result = colorSelfName;
    else
      result = colorSelfName;
    return result;
  }

  protected virtual void changeIconForRace(int RaceId)
  {
    // Only clears the type icon, so "globle" rows show no icon unless the connect-notice check
    // sets picGlobal afterwards.
    iconType.mystyle.normal.background = null;
  }
  protected virtual void changeColorForRace(int RaceId)
  {
    // Race 2 gets the Race2 colours, and every other id the Race1 colours.
    if (RaceId == 2)
      changeTextColor(colorRace2Name, colorRace2Message);
    else
      changeTextColor(colorRace1Name, colorRace1Message);
  }
  
  /// <summary>
  /// 槽位修改人名與訊息的文字顏色。
  /// </summary>
  /// <param name="colorName">Color name.</param>
  /// <param name="colorMessage">Color message.</param>
  protected virtual void changeTextColor(Color colorName, Color colorMessage)
  {
    // Only the normal text colour of the shared label styles changes, and it persists, so any case
    // that skips this call keeps the previous row's colours.
    userName.mystyle.normal.textColor = colorName;
    message.mystyle.normal.textColor = colorMessage;
  }
  /// <summary>
  /// 聯盟榮譽處理。
  ///     change
  /// </summary>
  /// <param name="title"></param>
  public virtual void changeIconForAlliance(int title)
  {
    // Titles 1 to 5 map to the officer icons; 0 and any other number fall back to picAlliance.
    Texture2D icon = null;
    switch (title)
    {
      case 0:
        icon = null;
        break;
      case 1:
        icon = picChancellor;
        break;
      case 2:
        icon = picViceChancellor;
        break;
      case 3:
        icon = picOfficer;
        break;
      case 4:
        icon = picDefenseMinister;
        break;
      case 5:
        icon = picDeputyDefenseMinister;
        break;
    }
    if(icon == null)//其他狀況都拿一般icon處理。
      icon = picAlliance;
    iconType.mystyle.normal.background = icon;
  }
}
