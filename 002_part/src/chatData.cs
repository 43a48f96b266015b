/*
 * Keeps the client-side chat state for five channels (global, alliance, private, alliance help and
 * alliance officer) behind a lazily created singleton, polls the server for new messages and posts
 * the player's own messages. Update calls whetherGetChat, which gates polling on a fast or slow
 * interval. getChat then sends the per-channel newest markers and turns each returned message into
 * a Hashtable item, which addItem routes into bounded per-channel lists and the shared g_itemsAll
 * list. The getXxxItem methods drain the per-channel lists and clear the matching update flags,
 * while generateMesForMainChrom trims g_itemsAll and renders width-limited lines for the main chat
 * box. Sending shows the item locally first, then issues the request and adds a noUser or
 * exception item depending on the response; Init has to run before polling or adding items,
 * because the constructor does not create the lists.
 */
using System;
using System.Collections;
using UnityEngine;
using Boo.Lang;
using Boo.Lang.Runtime;
using fortress;
using Array = UnityScript.Lang.Array;

[Serializable]
public class ChatData
{
    [NonSerialized]
    private static ChatData singleton;

    /// <summary>
    /// Sets the polling defaults in GameMain.unixtime units: a fast interval of 5, a slow interval
    /// of 20 and a fast window of 30 after sending, plus an exception limit of 3; the item lists
    /// and newest markers are created later by Init.
    /// </summary>
    public ChatData()
    {
        getChatStatus = GETTED_CHAT;
        chatType = 1;
        chatTypeId = 1;
        defaultInterval = 10;
        FAST_INTERVAL = 5;
        SLOW_INTERVAL = 20;
        GET_CHAT_DURATION = 30;
        g_messageNoForMainChrom = 2;
        exceptionNumLimit = 3;
    }
    public static ChatData getInstance()
    {
        // Creates the instance on first use and registers a restart callback that clears the
        // reference, so the first call after a game restart builds a fresh instance with empty
        // state.
        if (singleton == null)
        {
            singleton = new ChatData();
            Action restartFunc = delegate ()
            {
                singleton = null;
            };
            GameMain.instance().resgisterRestartFunc(ToCallable(restartFunc));
        }
        return singleton;
    }

    //获取聊天内容状态常量定义
    [NonSerialized]
    private static int GETTING_CHAT;//获取聊天内容状态为正在获取
    [NonSerialized]
    private static int GETTED_CHAT = 1;//获取聊天内容状态为已经获取，可以开始获取下一轮聊天内容

    /// <summary>
    /// Holds GETTING_CHAT, which has no initializer and so is 0, while a poll is in flight, and
    /// GETTED_CHAT (1) otherwise; whetherGetChat refuses to start a poll in the first state.
    /// </summary>
    private int getChatStatus;//获取聊天内容状态，目前存在两种状态：正在获取和已经获取

    //feature 41 全局扩展聊天功能定义
    [NonSerialized]
    private static int TYPE_GLOBAL = 1;//聊天类型为全局聊天
    [NonSerialized]
    private static int TYPE_ALLIANCE = 2;//聊天类型为联盟聊天
    [NonSerialized]
    private static int TYPE_PRIVATE = 3;//聊天类型为私聊通道
    [NonSerialized]
    private static int TYPE_ALLIANCEHELP = 4;//请求求助通道
    [NonSerialized]
    private static int TYPE_ALLIANCEOFFICER = 5;//联盟官员通道

    private int chatType;	//聊天类型：1代表全局聊天，2代表联盟聊天，3代表私聊通道,4请求求助通道
    private int chatTypeId;//要求获取addition数据的聊天通道的参数：chatId为0时，不获取任何数据，只更新新鲜度；否则获取所有大于1的addition

    /// <summary>
    /// Maps the channel keys c1, c2, c3 and c5 to the newest marker sent with each poll. Init sets
    /// them to -1, and each successful poll overwrites c1 to c5 from nextNewests, so c4 is stored
    /// too although getChat does not send it.
    /// </summary>
    private Hashtable g_curNewest;//当前聊天的新鲜度

    //最大聊天记忆条数
    private int maxNumForChatSaved;//maxNumForChatSaved常量，表示聊天记录的最大条数。不只受服务器返回的聊天条数影响，还受用户拖动聊天列表的影响，可以往回拉查看历史。

    //聊天记录保留集合，表示所有聊天信息。
    private Array g_itemsGloble;//聊天记录中的全局聊天信息的保留集合
    private Array g_itemsAlliance;//聊天记录中的联盟聊天信息的保留集合
    private Array g_itemOfficer;//聊天记录中的联盟官员聊天信息集合
    private Array g_itemsPrivate;//聊天记录中的私聊通道聊天信息的保留集合

    //渠道聊天生成的聊天对象的保留集合
    private Array g_itemsAll;//这是主聊天框（右框）聊天信息的保留集合，包括全局，联盟和私聊的所有聊天条目

    private int g_handledItemAllLength;//从上次翻页后，已处理的总聊天条目数量，此数量小于或等于g_itemsAll.length。如果g_handledItemAllLength==g_itemsAll.length,则不显示翻页按钮。

    //频道聊天是否需要更新专用标志位
    private bool g_needUpdatePrivate;//私聊通道是否有新聊天需要更新，若为true则有新聊天,显示相应提示，为false则无新聊天
    private bool g_needUpdateGlobal;//全局通道是否有新聊天需要更新，若为true则有新聊天,显示相应提示，为false则无新聊天
    private bool g_needUpdateAlliance;//联盟通道是否有新聊天需要更新，若为true则有新聊天,显示相应提示，为false则无新聊天
    private bool g_needUpdateOfficer;//官员通道是否有新聊天需要更新，若为true则有新聊天,显示相应提示，为false则无新聊天
    /// <summary>
    /// True when any of the four channel flags is set; each flag is cleared only by the matching
    /// getXxxItem call.
    /// </summary>
    public virtual bool isNeedUpdateMes 
    {
        get
        {
            return isNeedUpdateGlobal || isNeedUpdateAlliance || isNeedUpdateOfficer || isNeedUpdatePrivate;
        }
    }
    /// <summary>
    /// True when items were added to g_itemsAll since generateMesForMainChrom last recorded its
    /// length; g_itemsAll must already have been created by Init.
    /// </summary>
    public virtual bool isNeedUpdateMainChrom
    {
        get
        {
            return g_itemsAll.length > g_handledItemAllLength ;
        }
    }
    public virtual bool isNeedUpdatePrivate { get { return g_needUpdatePrivate; } }
    public virtual bool isNeedUpdateGlobal { get { return g_needUpdateGlobal; } }
    public virtual bool isNeedUpdateAlliance { get { return g_needUpdateAlliance; } }
    public virtual bool isNeedUpdateOfficer { get { return g_needUpdateOfficer; } }
    //短轮询相关常量
    private int defaultInterval ;//默认间隔，为SLOW_INTERVAL
    private int FAST_INTERVAL ;//聊天时，快速轮询的间隔
    private int SLOW_INTERVAL ;//没有聊天时，慢速轮询的间隔
    private int GET_CHAT_DURATION;//定义发言后FAST_INTERVAL的持续时间

    //短轮询相关的时间
    private long lastGetChatTime;//上一次读聊天内容的玩家游戏内时间
    private long lastSendChatTime;//上一次发聊天内容的玩家游戏内时间
    private long curTime;//当前时间-主要用于判断聊天时，决定快速or慢速

    /// <summary>
    /// whetherGetChat raises this only while it is below 1, so it stops at 1.
    /// </summary>
    private int timesGetChat;//已经读聊天的次数

    //生成聊天记录条目时需要的常量
    private int g_messageNoForMainChrom ;//主聊天框（右框）中的聊天条目已满时，弹出的条目数量
    /// <summary>
    /// Counts consecutive client-exception poll failures. An ok poll and the posting of the
    /// exception item both reset it to 0, while other error codes leave it unchanged.
    /// </summary>
    private int exceptionNum;//聊天异常时，计数加1
    private int exceptionNumLimit;//连续聊天异常达到exceptionNumLimit次后，加入一条异常聊天
	
    /// <summary>
    /// Width limit compared against GUIStyle.CalcMinMaxWidth in calculateLength; a line wider than
    /// this is cut back until its width lies between 394 and 434.
    /// </summary>
    [NonSerialized]
    private static int wordsLength = 434;
    //帮助聊天相关------
    private int userTitle;//用于判断联盟官员称号是否发生改变
	
    //联盟帮忙的记录信息
    private string helperNames;
    /// <summary>
    /// helperNames, helpItemName, helpItemIevel, hasGetInfor and helpItem are scratch state that
    /// helpInforOfOthers fills for one help entry at a time and overwrites for the next.
    /// </summary>
    private string helpItemName;
    private string helpItemIevel;
    private bool hasGetInfor;
    private HashObject helpItem;

	#region 初始化
    public virtual void Init()
    {
        // Resets to the idle status with new empty lists, dropping any items and newest markers
        // kept before, and records the current officer type so that sendChat can detect a later
        // title change.
        getChatStatus = GETTED_CHAT;

        g_curNewest = new Hashtable();

        //全局和联盟没有addition，只有私聊和联盟帮助有-c3和c5
        this.g_curNewest["c1"] = -1;
        this.g_curNewest["c2"] = -1;
        this.g_curNewest["c3"] = -1;
        this.g_curNewest["c5"] = -1;

        this.g_itemsGloble = new Array();
        this.g_itemsAlliance = new Array();
        this.g_itemOfficer = new Array();
        this.g_itemsAll = new Array();
        this.g_itemsPrivate = new Array();

        this.userTitle = Alliance.getInstance().MyOfficerType;
    }
	#endregion

	
    //====================短轮询部分，聊天内容被读取部分=========================
    public virtual void Update()
    {
        // whetherGetChat blocks a new poll while one is in flight, so calling this every frame
        // issues requests only at the chosen interval.
        if (whetherGetChat())
            getChat();
    }

	//判断是否要发起读取最近聊天内容的请求
    public virtual bool whetherGetChat()
    {
        // curTime is stored before the checks so that the interval choice below uses one instant.
        curTime = GameMain.unixtime();

        // Polling stays off until ServiceLocator.GetFteMgr() returns a manager whose
        // isAllowContentTouch is true.
        if (ServiceLocator.GetFteMgr() == null || !ServiceLocator.GetFteMgr().isAllowContentTouch)
            return false;

        //如果上次读数据已经读取成功，则为true,该判断功能是防止聊天记录处于正在获取状态时再次发生请求
        if (getChatStatus == GETTING_CHAT)
        {
            return false;
        }

        // Example: with lastSendChatTime 1000 and curTime 1020 the difference 20 is at most 30, so
        // the fast interval 5 applies, and with lastGetChatTime 1014 the gap 6 > 5 starts a poll.
        // At curTime 1040 the difference 40 exceeds 30 and the slow interval 20 applies.
        if (curTime - lastSendChatTime <= GET_CHAT_DURATION)
            defaultInterval = FAST_INTERVAL;
        else
            defaultInterval = SLOW_INTERVAL;

        if (curTime - lastGetChatTime > defaultInterval)
        {
            if (timesGetChat < 1)//如果读次数落后于发言次数，就加速。
                timesGetChat++;
            return true;
        }

        return false;
    }

    public virtual void getChat()
    {
        Array param = new Array();

        // The status is set before the request so that whetherGetChat refuses another poll until
        // onSuccess or onError resets it.
        getChatStatus = GETTING_CHAT;

        // reqGetChat takes the parameters in this order: channel type, channel id, the c1, c2, c3
        // and c5 markers, then the world id.
        param.Add(chatType);
        param.Add(chatTypeId);

        //获取聊天的当前新鲜度
        param.Add(g_curNewest["c1"]);
        param.Add(g_curNewest["c2"]);
        param.Add(g_curNewest["c3"]);
        param.Add(g_curNewest["c5"]);
        param.Add(Datas.instance().worldid());
        Action<HashObject> onSuccess = delegate (HashObject result)
        {
            // The timestamp and status are reset before ok is checked, so a response with ok false
            // still lets the next interval start a new poll.
            lastGetChatTime = GameMain.unixtime();
            getChatStatus = GETTED_CHAT;

            if (RuntimeServices.ToBool(result["ok"].Value))
            {
                // GameMain's clock is adjusted to the server time in resmicrotime, and the poll
                // intervals and item times depend on that clock.
                GameMain.adjustUnixtime((long)Global.parseTime(result["resmicrotime"]));
                HashObject userInfoNode = result["data"]["userInfo"];

                // Channels 1 to 5 are read in order from newChats, keyed by the channel number as
                // a string, for example "3" for private.
                for (int i = TYPE_GLOBAL; i <= TYPE_ALLIANCEOFFICER; i++)
                {
                    HashObject messages = result["data"]["newChats"][string.Empty + i];
                    // Only the number of values is used here; each message is then fetched by the
                    // key Global.ap plus its index, so messages must be keyed by consecutive
                    // indexes starting at 0.
                    Array items = (object[])Global.GetObjectValues(messages);
                    string chatTime = null;
                    HashObject item = null;
                    Hashtable hash = null;
                    
                    for (int n = 0; n < items.length; n++)//for each message	
                    {
                        item = messages[Global.ap + n];

                        // Positional fields used below: ap+0 user name, ap+3 message, ap+4 user
                        // id, ap+6 chat id, ap+7 time, ap+8 and ap+9 alliance id and name, ap+11
                        // to ap+13 badges.
                        int userID = Global.INT32(item[Global.ap + 4]);

                        // Messages from ignored users are dropped before routing, so they reach
                        // neither a channel list nor g_itemsAll.
                        if (UserSetting.getInstance().isIgnoredUser(userID))
                            continue;

                        Hashtable customItem = null;

                        chatTime = Global.timeFormatExceptDate(Global.INT64(item[Global.ap + 7]));

                        // Private messages are copied into the global, alliance and private lists,
                        // so whispers appear in all three tabs, and all three flags are raised.
                        if (i == TYPE_PRIVATE)//私聊通道
                        {
                            hash = new Hashtable();
                            hash.Add("chatId",item[Global.ap + 6].Value);
                            hash.Add("username",item[Global.ap + 0].Value);
                            hash.Add("userid",item[Global.ap + 4].Value);
                            hash.Add("race", GetUserRace(userInfoNode, item[Global.ap + 4].Value));
                            hash.Add("time",chatTime);
                            hash.Add("message",item[Global.ap + 3].Value);
                            hash.Add("type","whisper");
                            hash.Add("to",Data.getArString("Common.You"));
                            //联盟徽章显示
                            hash.Add("allianceName", item[Global.ap + 9].Value);
                            hash.Add("allianceID", item[Global.ap + 8].Value);
                            hash.Add("gloryBadge", item[Global.ap + 11].Value);
                            hash.Add("gloryBadge2", item[Global.ap + 12].Value);
                            hash.Add("gloryBadge3", item[Global.ap + 13].Value);
                            customItem = hash;

                            addItem(g_itemsGloble, customItem, false);//聊框
                            addItem(g_itemsAlliance, customItem, false);//聊框
                            addItem(g_itemsPrivate, customItem, false);//聊框

                            g_needUpdateGlobal = true;//聊框
                            g_needUpdateAlliance = true;//聊框
                            g_needUpdatePrivate = true;//聊框
                        }
                        else if (i == TYPE_ALLIANCEHELP)//请求联盟求助
                        {
                            // Help requests use named fields instead of positional ones. The
                            // 9-slot resource array holds gold at 0, resource1 to resource4 at 1
                            // to 4, and resource7 at 7 when present; the other slots stay 0 before
                            // AllianceRequest builds the res and resArr values from them.
                            CityInfo city = new CityInfo();
                            city.Id = Global.INT32(item["fromCityId"]);
                            city.Name = (string)item["fromCityName"].Value;
                            city.X = Global.INT32(item["fromCityXCoord"]);
                            city.Y = Global.INT32(item["fromCityYCoord"]);
                            city.Y = Global.INT32(item["fromCityYCoord"]);


                            long[] res = new long[9];
                            res[0] = Global.INT64(item["gold"]);

                            AllianceRequest chatData = new AllianceRequest();
                            chatData.city = city;
                            chatData.Type = Global.INT32(item["requestType"]);

                            for (int k = 1; k <= 4; k++)
                                res[k] = Global.INT64(item["resource" + k]);

                            if (item["resource7"] != null)
                                res[7] = Global.INT64(item["resource7"]);

                            chatData.Res = res;

                            // The displayed time comes from requestTime and replaces the ap+7 time
                            // read above.
                            chatTime = Global.timeFormatExceptDate(Global.INT64(item["requestTime"]));

                            hash = new Hashtable();
                            hash.Add("chatId", item["id"].Value);
                            hash.Add("requestId", item["id"].Value);
                            hash.Add("username", item["fromUserName"].Value);
                            hash.Add("userid", item["fromUserId"].Value);
                            hash.Add("time", chatTime);
                            hash.Add("title", getTitleOfOfficer((string)item["fromUserId"].Value, result["data"]["allianceOfficer"]));
                            hash.Add("message", chatData.ToString());
                            hash.Add("type", "alliance_req");
                            hash.Add("alcrequest", true);
                            hash.Add("requestX", city.X);
                            hash.Add("requestY", city.Y);
                            hash.Add("res", chatData.Sum());
                            hash.Add("resArr", chatData.ResValues());
                            hash.Add("requestType", chatData.Type);
                            customItem = hash;

                            // The item goes only to the alliance list, yet the global, alliance
                            // and officer flags are all raised.
                            addItem(g_itemsAlliance, customItem, false);//聊框

                            g_needUpdateGlobal = true;//聊框
                            g_needUpdateAlliance = true;//聊框
                            g_needUpdateOfficer = true;
                        }
                        else if (i == TYPE_ALLIANCE || i == TYPE_ALLIANCEOFFICER)
                        {
                            //传一个额外参数过来判断是否是达标广播
                            string officerChatDesc = string.Empty;
                            // ap+2 carries an optional marker; the value alliance_boss turns the
                            // item into an alliance invitation below.
                            if (item[Global.ap + 2] != null)
                               officerChatDesc = (string)item[Global.ap + 2].Value;

                            hash = new Hashtable();
                            hash.Add("chatId", item[Global.ap + 6].Value);
                            hash.Add("username", item[Global.ap + 0].Value);
                            hash.Add("userid", item[Global.ap + 4].Value);
                            hash.Add("race", GetUserRace(userInfoNode, item[Global.ap + 4].Value));
                            hash.Add("time", chatTime);
                            hash.Add("message", item[Global.ap + 3].Value);
                            hash.Add("type", "alliance" );
                            hash.Add("allianceName", item[Global.ap + 9].Value);
                            hash.Add("allianceID", item[Global.ap + 8].Value);
                            hash.Add("additionalInfo", officerChatDesc);
                            hash.Add("title", getTitleOfOfficer((string)item[Global.ap + 4].Value, result["data"]["allianceOfficer"]));
                            hash.Add("isOfficerChat", false);
                            hash.Add("gloryBadge", item[Global.ap + 11].Value);
                            hash.Add("gloryBadge2", item[Global.ap + 12].Value);
                            hash.Add("gloryBadge3", item[Global.ap + 13].Value);
                            customItem = hash;

                            //邀请盟友伪装成联盟广播
                            if (officerChatDesc == "alliance_boss")
                            {
                                // Example: the message "A:B:C" becomes "A:" followed by
                                // Message.InviteAlliance formatted with B and the localized text
                                // for key C. With fewer than three parts the text stays as
                                // received. Invitations go to the alliance list even when they
                                // arrive on the officer channel.
                                customItem["type"] = "alliance_boss";
                                string tempMes = Global.GetString(customItem["message"]);
                                Array mesArr = (Array)tempMes.Split(':');
                                if (mesArr.length >= 3)
                                {
                                    string mes11 = Data.getArString("Message.InviteAlliance");
                                    object tempMessage = mesArr[1];
                                    string tempName = (string)mesArr[2];
                                    string m12 = string.Format(mes11, tempMessage, Data.getArString(tempName));
                                    string m13 = mesArr[0] + ":" + m12;
                                    customItem["message"] = m13;
                                }

                                addItem(g_itemsAlliance, customItem, false);//聊框
                            }
                            else if (i == TYPE_ALLIANCE)
                            {
                                addItem(g_itemsAlliance, customItem, false);//聊框
                            }
                            else  if (i == TYPE_ALLIANCEOFFICER)
                            {
                                // Officer-channel items are marked isOfficerChat and kept in their
                                // own list, apart from the alliance list.
                                customItem["isOfficerChat"] = true;

                                addItem(g_itemOfficer, customItem, false);//聊框
                            } 
                            g_needUpdateGlobal = true;//聊框
                            g_needUpdateAlliance = true;//聊框
                            g_needUpdateOfficer = true;//聊框
                        }
                        else
                        {
                            // A global message with user id "0" and a positive ap+5 value is an
                            // item award. Its message is split on ':' into part 0, an item id at
                            // part 1 and a localization key at part 2; that key formats part 0
                            // together with the item name.
                            if (object.Equals(item[Global.ap + 4].Value, "0") && Global.INT32(item[Global.ap + 5]) > 0)//判断如果是道具addition，是由普通的广播通道发出的
                            {
                                Array param32 = (item[Global.ap + 3].Value as string).Split(':');
                                string zhCH = param32[2] as string;
                                //注意！如果修改参数数量和顺序或增加新的玩法，需要同步修改server chatModel.sendChat的代码
                                Hashtable customItemForOtherAward = new Hashtable();
                                customItemForOtherAward.Add("username", item[Global.ap + 0].Value);
                                customItemForOtherAward.Add("type", "award");
                                customItemForOtherAward.Add(
                                    "itemId",
                                    Global.INT32(param32[1])
                                );
                                customItemForOtherAward.Add(
                                    "message",
                                    Data.getArString(zhCH, (KArray)new object[]{
                                        param32[0],
                                        Data.getArString("itemName.i" + param32[1])
                                    })
                                );
                                customItem = customItemForOtherAward;

                                addItem(g_itemsGloble, customItem, false);//聊框
                                // continue skips both the global flag and g_itemsAll, so award
                                // lines reach only the global list.
                                continue;
                            }
                            else//常规聊天广播
                            {
                                Hashtable hasht = new Hashtable();
                                hasht.Add("chatId",item[Global.ap + 6].Value);
                                hasht.Add("username",item[Global.ap + 0].Value);
                                hasht.Add("userid",item[Global.ap + 4].Value);
                                hasht.Add("race", GetUserRace(userInfoNode, item[Global.ap + 4].Value));
                                hasht.Add("time",chatTime);
                                hasht.Add("message",item[Global.ap + 3].Value);
                                hasht.Add("type","globle");
                                //联盟徽章显示
                                hasht.Add("allianceName", item[Global.ap + 9].Value);
                                hasht.Add("allianceID", item[Global.ap + 8].Value);
                                hasht.Add("gloryBadge", item[Global.ap + 11].Value);
                                hasht.Add("gloryBadge2", item[Global.ap + 12].Value);
                                hasht.Add("gloryBadge3", item[Global.ap + 13].Value);
                                customItem = hasht;

                                addItem(g_itemsGloble, customItem, false);//聊框
                            }

                            g_needUpdateGlobal = true;//聊框
                        }
						
                        // Every item that reaches this line also goes to g_itemsAll with the
                        // larger cap of 80; award items and messages from ignored users do not.
                        addItem(g_itemsAll, customItem, true);//聊框
                    }
					
                    //先设置好g_curNewest数据,保存最近几个不同频道聊天内容的新鲜度
                    this.g_curNewest["c" + i] = Global.INT32(result["data"]["nextNewests"][string.Empty + i]);
                }
                // On an ok response the exception streak resets, and any help data is shown as
                // toasts and passed on to Alliance.
                exceptionNum = 0;
                if (result["data"]["helpObj"] != null)
                {
                    helpInforOfOthers(result["data"]["helpObj"]);
                    Alliance.getInstance().updateAllianceHelpData( result["data"]["helpObj"]);
                }
            }
        };
        Action<string, string> onError = delegate (string erroMsg, string errorCode)
        {
            lastGetChatTime = GameMain.unixtime();
            getChatStatus = GETTED_CHAT;

            // Only client exceptions count. Example with the limit of 3: the third consecutive
            // client-exception failure posts one exception item to the global, alliance, officer
            // and main lists without raising any flag, and the count starts over at 0.
            if (errorCode == UnityNet.CLIENT_EXCEPTION)//聊天异常超时情况下的处理
            {
                exceptionNum++;
                if (exceptionNum >= exceptionNumLimit)
                {
                    Hashtable hasht = new Hashtable();//聊天显示聊天条目
                    hasht.Add("username", "Chat.ExceptionName");
                    hasht.Add("time", Global.timeFormatExceptDate(GameMain.unixtime()));
                    hasht.Add("message", "Chat.ExceptionMessage");
                    hasht.Add("type", "exception");
                    Hashtable dataItem = hasht;
                    addItem(g_itemsGloble, dataItem, false);
                    addItem(g_itemsAlliance, dataItem, false);//聊框
                    addItem(g_itemOfficer, dataItem, false);//聊框
                    addItem(g_itemsAll, dataItem, true);//聊框
                    exceptionNum = 0;
                }
            }
        };

        UnityNet.reqGetChat(param, ToCallable(onSuccess), ToCallable(onError));
    }
	
    //屏蔽指定玩家的聊天条目
    public virtual void ignoreUser( int userId, string userName ,ICallable resultFunc)
    {
        // Nothing is ignored until the player confirms. The dialog is laid out first, and the
        // confirm callback then calls UserSetting.IgnoreUser with the caller's resultFunc.
        Action ignoreConfirmFunc = () =>
        {
            UserSetting.getInstance().IgnoreUser(userId, userName, resultFunc);
        };
        ConfirmDialog dialog = MenuMgr.getInstance().getConfirmDialog();
        dialog.setButtonText(Data.getArString("Common.OK_Button"), Data.getArString("Common.Cancel"));
        dialog.setLayout(600, 360);
        dialog.setTitleY(60);
        dialog.setContentRect(70, 140, 0, 260);
        MenuMgr.instance.PushConfirmDialog(Data.getArString("Common.ignoreConfirm"), Data.getArString("Common.ignoreConfirmTitle"), ToCallable(ignoreConfirmFunc), null);
    }

	//=========================聊天框部分=====================
	#region 将新的聊天信息条目添加到聊框列表
	//将新的聊天信息条目添加到聊框列表
    public virtual void AddChromItem(Hashtable newItem)
    {
        // Adds to the main list only, with the cap of 80; the channel lists are filled separately
        // by AddOwnItem.
        this.addItem(g_itemsAll, newItem, true);
    }
	#endregion

	#region 生成聊天条目
	//根据发送的项生成聊天条目
    public virtual Array getChatParams(Hashtable chatItem)//为发言准备Json参数,和haschat一样是最土的形式加入数组。
    {
        // The layout depends on the type. Global gives [type, -3, message, 1, to, worldid] with to
        // empty. Any other type gives [type, -5, to, message, 1, to, worldid], where to is the
        // whisper target for whisper and empty otherwise, because titleIndex shifts every slot
        // after 1 by one. The private sendChat later reads slot 2 as the whisper recipient.
        Array param = new Array(7);

        //生成最终聊天条目
        string chatTypeName = (string)chatItem["type"];
        int type = ChatMenu.getChatTypeIndex(chatTypeName);
        param[0] = type;

        int titleIndex = 0;
        string to = string.Empty;
        if (chatTypeName != "globle")//只把global丢在外面
        {
            param[1] = -5;

            if (chatTypeName == "whisper")
            {
                to = (string)chatItem["to"];
            }
            param[2] = to;
            titleIndex = 1;
        }
        else
        {
            param[1] = -3;
        }

        param[2 + titleIndex] = (chatItem)[("message")];
        param[3 + titleIndex] = 1;
        param[4 + titleIndex] = to;
        param[5 + titleIndex] = Datas.instance().worldid();
        return param;
    }
	#endregion

	#region 发送聊天请求
	//发送聊天请求
    public virtual void sendChat(string chatType, string sendMessage, string whisperTo)
    {
        // Public entry for plain and whisper messages; it passes an empty addition.
        sendChat(chatType, sendMessage, whisperTo, string.Empty);

        return;
    }

    /// <summary>
    /// Used for messages that carry an addition marker such as alliance_boss; there is no whisper
    /// target.
    /// </summary>
    public virtual void sendChatWithAddition(string chatType, string sendMessage, string addition)
    {
        this.sendChat(chatType, sendMessage, string.Empty, addition);

        return;
    }

    private void sendChat(string chatType, string sendMessage, string whisperTo, string addition)
    {
        // Null or empty text sends nothing. Otherwise the item is shown locally before the
        // request, so it appears even if sending fails. For alliance_boss a separate copy carrying
        // the rewritten invitation is shown, while the request still sends the original text from
        // chatItem; if that text has fewer than three ':' parts, nothing is shown locally but the
        // request is still sent.
        if (sendMessage == null || sendMessage.Length <= 0)
        {
            return;
        }

        int chatTypeIndex = ChatMenu.getChatTypeIndex(chatType);
        Hashtable chatItem = ChatMenu.buildChatItem(chatTypeIndex, sendMessage, whisperTo);

        //将聊天记录加入g_itemsAll,用于显示
        if (addition == "alliance_boss")
        {
            Hashtable chatItemClone = ChatMenu.buildChatItem(chatTypeIndex, sendMessage, whisperTo);
            string mes = Global.GetString(chatItemClone["message"]);
            Array mesArr = (Array)mes.Split(':');
            if (mesArr.length >= 3)
            {
                string inviteFormat = Data.getArString("Message.InviteAlliance");
                object tempMessage = mesArr[1];
                string tempName = (string)mesArr[2];
                string inviteMessage = string.Format(inviteFormat, tempMessage, Data.getArString(tempName));
                string m3 = inviteMessage;
                chatItemClone["message"] = m3;
                AddChromItem(chatItemClone);
                AddOwnItem(chatItemClone, chatTypeIndex);
                
            }
        }
        else
        {
            AddChromItem(chatItem);
            AddOwnItem(chatItem, chatTypeIndex);
        }
        

        //为发言准备Json参数
        Array param = getChatParams(chatItem);

        this.sendChat(param, sendMessage, addition);

        return;
    }
	#endregion

	#region 聊天体
	//聊天体
    private void sendChat(Array param, string message, string addition)//为发言准备Json参数
    {
        // param[0] must hold a boxed int, as getChatParams stores it. userName and chatTime are
        // captured now, so noUser and failure items show the send time, not the response time.
        int type = (int)param[0];
        Hashtable chatItem = null;
        HashObject seed = GameMain.instance().getSeed();
        string userName = (string)seed["players"]["u" + Datas.instance().tvuid()]["n"].Value;
        string chatTime = Global.timeFormatExceptDate(GameMain.unixtime());

        Action<HashObject> onSuccess = delegate (HashObject result)
        {
            if (RuntimeServices.ToBool(result["ok"].Value))
            {
                if (type == TYPE_PRIVATE)
                {
                    // When a whisper succeeds but the response has no truthy recipientId, a noUser
                    // item goes to the global list and to either the officer or the alliance list,
                    // depending on IsOfficer; no update flag is raised.
                    if (result["data"] != null
                        && (result["data"]["recipientId"] == null || !RuntimeServices.ToBool(result["data"]["recipientId"].Value)))
                    {
                        Hashtable hasht = new Hashtable();
                        hasht.Add("chatId", 0);//待删除修改 后端问题不敢修改
                        hasht.Add("username",userName);
                        hasht.Add("userid",Datas.instance().tvuid());
                        hasht.Add("time",chatTime);
                        hasht.Add("message",message);
                        hasht.Add("type","noUser");
                        hasht.Add("to",param[2]);
                        chatItem=hasht;

                        addItem(g_itemsGloble, chatItem, false);
                        if (IsOfficer())
                            addItem(g_itemOfficer, chatItem, false);//聊框
                        else
                            addItem(g_itemsAlliance, chatItem, false);//聊框
                    }

                }
                else if (type == TYPE_ALLIANCE || type == TYPE_ALLIANCEOFFICER)
                {
                    // Invitations skip the title check. Otherwise the title is read from the
                    // top-level allianceOfficer node, and when it differs from userTitle, the
                    // player's own titled alliance items in the matching list get the new title.
                    if (addition == "alliance_boss")
                        return;
                    int title = getTitleOfOfficer(Datas.instance().tvuid() + "", result["allianceOfficer"] as HashObject);
                    if (userTitle != title)
                    {
                        userTitle = title;
                        Hashtable updateItem = null;
                        Array m_itemsList = null;
                        if (type == TYPE_ALLIANCE)
                            m_itemsList = g_itemsAlliance;
                        else if (type == TYPE_ALLIANCEOFFICER)
                            m_itemsList = g_itemOfficer;
                        if (m_itemsList.length > 0)
                        {
                            for (int n = 0; n < m_itemsList.length; ++n)
                            {
                                updateItem = (Hashtable)m_itemsList[n];
                                if (object.Equals(updateItem["type"], "alliance") && Global.INT32(updateItem["userid"]) == Datas.instance().tvuid() && updateItem["title"] != null)
                                    updateItem["title"] = userTitle;
                            }
                        }
                    }
                }
            }
        };
        Action<string, string> onError = delegate (string erroMsg, string errorCode)
        {
            // A failed send adds a Chat_NotSent exception item to the sending channel's list, or
            // to both the global and alliance lists for other types, and to the main list. When
            // rendered, the message is looked up as the key Error.err_Chat_NotSent.
            Hashtable hasht = new Hashtable();//聊天显示聊天条目
            hasht.Add("username","Chat.ExceptionName");
            hasht.Add("time",chatTime);
            hasht.Add("message","Chat_NotSent");
            hasht.Add("type","exception");
            Hashtable dataItem=hasht;
            if (type == TYPE_GLOBAL)
                addItem(g_itemsGloble, dataItem, false);
            else if (type == TYPE_ALLIANCE)
                addItem(g_itemsAlliance, dataItem, false);//聊框
            else if (type == TYPE_ALLIANCEOFFICER)
                addItem(g_itemOfficer, dataItem, false);//聊框
            else
            {
                addItem(g_itemsGloble, dataItem, false);
                addItem(g_itemsAlliance, dataItem, false);//聊框
            }
            addItem(g_itemsAll, dataItem, true);//聊框
        };
        UnityNet.reqSendChat(param, ToCallable(onSuccess), ToCallable(onError), addition);
    }
	#endregion

	#region 为主聊天框（右框）生成聊天记录条目
	//为主聊天框（右框）生成聊天记录条目
    public virtual Array generateMesForMainChrom(Label input)
    {
        // Walks g_itemsAll from newest to oldest, skipping rule and noUser items and, for
        // non-officers, officer items, and stops after two kept items. g_itemsAll is then rebuilt
        // from those two in oldest-first order, because pop reverses the reversed walk, and every
        // other item is discarded. Example: the items A, noUser, B, C keep C and B, and g_itemsAll
        // becomes B, C.
        Hashtable chatItem = null;
        Array messageArray = new Array();
        int m_messageNoForMainChrom = 0;
        Array tempArray = new Array();
        for (int i = g_itemsAll.length - 1; i >= 0; i--)
        {
            chatItem = (Hashtable)g_itemsAll[i];

            if (chatItem["type"] + string.Empty == "rule"
                || chatItem["type"] + string.Empty == "noUser")
            {
                continue;
            }
            if (chatItem["type"] + string.Empty == "officer" && !IsOfficer())
            {
                continue;
            }
            tempArray.push(chatItem);
            if (++m_messageNoForMainChrom > 1)
            {
                break;
            }

        }

        g_itemsAll.clear();

        string mesForMainChrom = string.Empty;

        while (tempArray.length > 0)
        {
            Hashtable tempItem = (Hashtable)tempArray.pop();

            g_itemsAll.push(tempItem);//添加到右框中

            //根据信息条目列表chatItem生成字符串message并发送
            if (Global.GetString(tempItem["type"]) == "exception")
            {
                // Exception items store localization keys. The user name is localized, and the
                // message is looked up as Error.err_ plus the stored key; when that lookup for
                // Chat.ExceptionMessage returns the key itself, the plain Chat.ExceptionMessage
                // text is used instead.
                string newName = Data.getArString((string)tempItem["username"]);
                string newMes = Data.getArString("Error.err_" + tempItem["message"]);
                if (newMes == "Error.err_Chat.ExceptionMessage") newMes = Data.getArString("Chat.ExceptionMessage");
                mesForMainChrom = (this.calculateLength(newName, newMes, input) + "  <color=#000000>" + tempItem["time"]) + "</color>";
            }
            else if (Global.GetString(tempItem["type"]) == "alliance_boss")//邀请盟友实际要显示的文本
            {
                // Only the segment between the first and second ':' is shown, so the message needs
                // at least one ':'.
                string tempMes = Global.GetString(tempItem["message"]);
                Array mesArr = (Array)tempMes.Split(':');
                string invitePart = Global.GetString(mesArr[1]);
                //添加获取跟聊天有关的内容
                string bossUserName = (string)tempItem["username"];
                mesForMainChrom = (this.calculateLength(bossUserName, invitePart, input) + "  <color=#000000>" + tempItem["time"]) + "</color>";
            }
            else
            {
                //生成聊天条目并添加到messageArray中准备显示到左框
                string chatUserName = (string)tempItem["username"];
                string chatMessage = (string)tempItem["message"];
                mesForMainChrom = this.calculateLength(chatUserName, chatMessage, input) + "  <color=#000000>" + tempItem[("time")] + "</color>";
            }
            // For the player's own lines the race comes from local player data rather than from
            // the item.
            int userId = Util.ToInt32(tempItem["userid"]);
            int race = Util.ToInt32(tempItem["race"]);
            if (userId == Datas.instance().tvuid())
                race = Datas.instance().getRaceId();
            Hashtable mesForMainChromItem = new Hashtable();
            mesForMainChromItem.Add("type", tempItem["type"]);
            mesForMainChromItem.Add("message",mesForMainChrom);
            mesForMainChromItem.Add("RaceId", race);
            mesForMainChromItem.Add("UserId", userId);
            messageArray.push(mesForMainChromItem);//添加到左框中
        }

        // Recording the length makes isNeedUpdateMainChrom false until another item is added to
        // g_itemsAll.
        g_handledItemAllLength = g_itemsAll.length;

        return messageArray;
    }

	#endregion

	#region 计算聊天消息的长度
	//计算聊天的长度
    private string calculateLength(string name, string message, Label input)
    {
        // Returns name:message unchanged when it fits within wordsLength. Otherwise it
        // binary-searches the prefix length until the width lands between 394 and 434 or the range
        // stops shrinking, then appends "...". Example: for a 100-character line, prefix 50 is too
        // wide, so high becomes 50; prefix 25 measures under 394, so low becomes 25; prefix 37
        // measures 400 and is kept, giving the first 37 characters plus the ellipsis.
        string limited = name + ":" + message;
        string subStr = limited;
        float minWidth;
        float maxWidth;
        int middle;
        int low = 0;
        int high = limited.Length;
        input.mystyle.CalcMinMaxWidth(new GUIContent(limited), out minWidth, out maxWidth);
        if (maxWidth <= wordsLength)
        {
            return subStr;
        }
        for (; ; )
        {
            middle = (high + low) / 2;
            subStr = limited.Substring(0, middle);
            // middle equals low once high - low is 1 or less, which ends the search with the
            // shorter prefix.
            if (middle == low)
            {
                break;
            }
            input.mystyle.CalcMinMaxWidth(new GUIContent(subStr), out minWidth, out maxWidth);
            if (maxWidth > wordsLength) high = middle;
            else if (maxWidth < wordsLength - 40) low = middle;
            else
            {
                break;
            }
        }
        return subStr + "...";
    }
	#endregion

	#region 判断是官员称号
	//判断是否是官员称号
    private bool IsOfficer()
    {
        HashObject GameMain_seed = GameMain.instance().getSeed();
        // 6 is used when the seed has no officer type. Only types 1 to 5 count as officer, and 6
        // is also the default that getTitleOfOfficer returns for unknown users.
        int officerType = 6;
        bool IsOfficer = false;
        if (GameMain_seed != null && GameMain_seed["player"] != null && GameMain_seed["player"]["officerType"] != null)
            officerType = Global.INT32(GameMain_seed["player"]["officerType"]);
        switch (officerType)
        {
            case 1:
            case 2:
            case 3:
            case 4:
            case 5:
                IsOfficer = true;
                break;
            default:
                IsOfficer = false;
                break;
        }
        return IsOfficer;
    }
	#endregion
	
	//获取聊天条目
    public virtual Array getAllChatItem()
    {
        // Returns the live list, not a copy, so changes made by the caller change the main chat
        // state.
        return g_itemsAll;
    }

    public virtual Array getAllianceItem()
    {
        Array mesAlliance = null;

        // Drains the alliance list: the caller gets a copy of the pending items, the list is
        // emptied and the flag is cleared, so each item is handed out once; the global, officer
        // and private getters below work the same way.
        mesAlliance = g_itemsAlliance.slice(0);

        g_itemsAlliance.clear();

        this.g_needUpdateAlliance = false;

        return mesAlliance;
    }

    public virtual Array getGlobleItem()
    {
        Array mesGlobal = null;

        mesGlobal = g_itemsGloble.slice(0);

        g_itemsGloble.clear();

        this.g_needUpdateGlobal = false;

        return mesGlobal;
    }

    public virtual Array getAllianceOfficerItem()
    {
        Array mesOfficer = null;

        mesOfficer = g_itemOfficer.slice(0);

        g_itemOfficer.clear();

        this.g_needUpdateOfficer = false;

        return mesOfficer;
    }

    public virtual Array getPrivateItem()
    {
        Array mesPrivate = null;

        mesPrivate = g_itemsPrivate.slice(0);

        g_itemsPrivate.clear();

        this.g_needUpdatePrivate = false;

        return mesPrivate;
    }


    private static int GetUserRace(HashObject UserInfoNode, object UserId)
    {
        // Looks up "u" plus the id in the response's userInfo node and returns its r value, or 0
        // when the user is absent.
        HashObject userInfo = UserInfoNode["u" + Util.ToString(UserId)];
        return userInfo == null ? 0 : Util.ToInt32(userInfo["r"]);
    }

    //将聊天条目加入到队列中的操作，如果已经到达聊天存量最大值，则弹出先前进入个聊天信息
    public virtual void addItem(Array _array,Hashtable messageItem,bool isForMainCrom)
    {
        // Channel lists hold at most 40 items and the main list 80. At the cap the oldest item is
        // shifted out before the push, so a full list of 40 stays at 40; maxNumForChatSaved is
        // overwritten on every call.
        maxNumForChatSaved = !isForMainCrom? 40 : 80;
        if (_array.length >= maxNumForChatSaved)
        {
            _array.shift();
        }

        _array.push(messageItem);
    }

	#region 为自己发送的
	//为自己发送的
    public virtual void AddOwnItem(Hashtable newItem,int chatType)
    {
        // Routes the sender's own item by its ChatMenu channel index: 2, 4 and 6 go to the
        // alliance list, 5 to officer, 3 to private and any other value to global, and the
        // matching flag is raised.
        switch (chatType)
        {
            case 2:
            case 6:
            case 4:
                this.addItem(g_itemsAlliance, newItem, false);
                g_needUpdateAlliance = true;//聊框
                break;
            case 5:
                this.addItem(g_itemOfficer, newItem, false);
                g_needUpdateOfficer = true;//聊框
                break;
            case 3:
                this.addItem(g_itemsPrivate, newItem, false);
                g_needUpdatePrivate = true;//聊框
                break;
            default:
                this.addItem(g_itemsGloble, newItem, false);
                g_needUpdateGlobal = true;
                break;
        }
    }
	#endregion

	//获取联盟官员称号
    private int getTitleOfOfficer(string uid, HashObject officerData)
    {
        // Returns 6 when the officer data or the user id is null or the user has no entry;
        // otherwise returns the entry as an int.
        return null
        == officerData
          || uid == null  || null == officerData[uid]
            ? 6
                : Global.INT32(officerData[uid]);
    }

	//聊天举报功能
    public virtual void reportUser(object userID,object ctype , object chatID)
    {
        // The report is sent only after the player confirms, with the ids converted to strings in
        // the order user, channel type, chat id. On ok the top menu is popped and a success toast
        // is shown; no error callback is passed.
        Action reportFunc = delegate ()
        {
            Array param = new Array();
            param.Add(string.Empty + userID);
            param.Add(string.Empty + ctype);
            param.Add(string.Empty + chatID);
            Action<HashObject> onSuccess = delegate(HashObject result)
            {
                if (RuntimeServices.ToBool(result["ok"].Value))
                {
                    MenuMgr.instance.PopMenu(string.Empty);
                    MenuMgr.instance.PushMessage(Data.getArString("Common.actionSucess"));
                }
            };
            UnityNet.reqReportUser(param, ToCallable(onSuccess), null);
        };
        ConfirmDialog dialog = MenuMgr.getInstance().getConfirmDialog();
        dialog.setButtonText(Data.getArString("Common.OK_Button"), Data.getArString("Common.Cancel"));
        dialog.setLayout(600, 360);
        dialog.setTitleY(60);
        dialog.setContentRect(70, 140, 0, 260);
        MenuMgr.instance.PushConfirmDialog(Data.getArString("Common.reportUserConfirm"), Data.getArString("Common.reportUserConfirmTitle"), ToCallable(reportFunc), null);
    }

	//刷新聊天窗口，去掉玩家的聊天条目
    public virtual void RefreshChat()
    {
        // Keeps the newest three items of g_itemsAll other than rule and noUser, in oldest-first
        // order, and drops the rest. The counter is checked before each push, so counts 0, 1 and 2
        // are kept and the fourth item stops the loop. Unlike generateMesForMainChrom, this keeps
        // officer items and leaves g_handledItemAllLength unchanged.
        if (g_itemsAll.length > 0)
        {
            //聊框
            Hashtable chatItem = null;
            int chatItemNum = 0;
            Array chatTempArray = new Array();
            for (int i = g_itemsAll.length - 1; i >= 0; i--)
            {
                chatItem = (Hashtable)g_itemsAll[i];
                if (chatItem["type"] + string.Empty == "rule"
                                || chatItem["type"] + string.Empty == "noUser")
                {
                    continue;
                }
                if (chatItemNum++ > 2)
                {
                    break;
                }
                chatTempArray.push(chatItem);
            }
            g_itemsAll.clear();
            while (chatTempArray.length > 0) g_itemsAll.push(chatTempArray.pop());
        }
    }

	#region 帮助

	//联盟求助的用
    private Hashtable createObjForHelp(string helpData) {
        // Splits a comma-separated string into seven named fields in a fixed order; the string
        // must contain at least seven fields, and an empty string returns null.
        Hashtable returnResult = null;
        if (helpData != string.Empty)
        {
            Array fields = (Array)helpData.Split(',');
            Hashtable strObj = new Hashtable();
            strObj.Add("inviterId", fields[0]);
            strObj.Add("inviterName", fields[1]);
            strObj.Add("cityId", fields[2]);
            strObj.Add("type", fields[3]);
            strObj.Add("dataType", fields[4]);
            strObj.Add("dataId", fields[5]);
            strObj.Add("dataLv", fields[6]);
            returnResult = strObj;
        }
        return returnResult;
    }

    public virtual void helpInforOfOthers(HashObject data)
    {
        // data is keyed twice. The outer key is passed to Building.getBuildingObjById, and the
        // inner id selects building help when it contains "b_" and research help otherwise. Within
        // one id, the first entry supplies the item name, level and helper name shown.
        Array dataArr = Global.GetObjectKeys(data);
        HashObject settingNode = null;
        Array objArr = null;
        string id = null;
        HashObject sinObj = null;
        bool isResearch;
        Array pArr = null;
        HashObject dataList = null;
        string numText = null;

        for (int i = 0; i < dataArr.length; i++)
        {
            settingNode = data[dataArr[i] + string.Empty];
            objArr = Global.GetObjectKeys(settingNode);
            for (int j = 0; j < objArr.length; j++)
            {
                id = (string)objArr[j];
                sinObj = settingNode[id];
                helperNames = string.Empty;
                pArr = Global.GetObjectKeys(sinObj);
                isResearch = !id.Contains("b_");
                hasGetInfor = false;
                for (int m = 0; m < pArr.length; m++)
                {
                    dataList = sinObj[Global.ap + m] as HashObject;
                    if (!hasGetInfor)
                    {
                        if (isResearch)
                        {
                            helpItemName = Research.instance().getResearchNameById(Global.INT32(dataList["tid"]));
                            helpItemIevel = Research.instance().getReseachLvlById(Global.INT32(dataList["tid"]));
                        }
                        else
                        {
                            helpItem = Building.instance().getBuildingObjById((string)dataArr[i], Global.INT32(dataList["bid"]));
                            // Building objects are positional: ap+0 gives the building type used
                            // in the name key and ap+1 gives its level.
                            helpItemName= Data.getArString("buildingName.b" + helpItem[Global.ap + 0].Value);
                            helpItemIevel = (string)helpItem[Global.ap + 1].Value;
                        }
                        hasGetInfor = true;
                    }
                    // numText is rebuilt for every entry, so the value left after the loop belongs
                    // to the last entry.
                    numText = ("( " + dataList["help_cur"].Value + "/" + dataList["help_max"].Value + " )");
                    if (m == 0)
                        helperNames += dataList["helperName"].Value;
                }
                // The stored level is shown one higher, so "4" becomes "5". One entry gives the
                // single toast, more than one gives the multiple toast with the count of other
                // helpers (length minus 1), and no entries gives no toast.
                helpItemIevel = Global.INT32(helpItemIevel) + 1 + string.Empty;
                if (pArr.length == 1)
                    MenuMgr.getInstance().PushMessage(Data.getArString("ToastMsg.Received_Alliance_Help_OK", (KArray)new string[] { helperNames, helpItemIevel, helpItemName, numText }));
                else if (pArr.length > 1)
                    MenuMgr.getInstance().PushMessage(Data.getArString("ToastMsg.Received_Multiple_Alliance_Help_OK", (KArray)new object[] { helperNames, pArr.length - 1, helpItemIevel, helpItemName, numText }));
            }
        }
    }

    public virtual void sendAllianceMessage(string message)
    {
        // Sends through the normal path as an alliance message with no whisper target.
        this.sendChat("alliance", message, string.Empty);

        return;
    }

    public virtual void sendAllianceChat(string message)
    {
        // Builds an alliance item for the player and stores it locally without issuing a request.
        // Index 4 sends it to the alliance list via AddOwnItem, officers also get it in the
        // officer list, and it is added to the main list.
        int type = 4;
        Hashtable chatItem = null;
        string chatTime = Global.timeFormatExceptDate(GameMain.unixtime());
        string userName = SELSARENPlayer.CurrentPlayer.Name;
        int title = Alliance.getInstance().MyOfficerType;
        Hashtable hasht = new Hashtable();
        hasht.Add("chatId", 0);
        hasht.Add("username", userName);
        hasht.Add("userid", Datas.instance().tvuid());
        hasht.Add("time", chatTime);
        hasht.Add("message", message);
        hasht.Add("type", "alliance");
        hasht.Add("title", title);
        hasht.Add("alcrequest", true);

        chatItem = hasht;

        //官员频道需要显示，不需要进入另一个判断条件
        if (IsOfficer())			//officer频道的消息推送在后面，但被当前用户发送的消息不推送
            addItem(g_itemOfficer, chatItem, false);

        AddOwnItem(chatItem, type);

        addItem(g_itemsAll, chatItem, true);//聊框
    }

    public virtual void helpInviterItem(object data)
    {
        // data must be a Hashtable holding dlv and dName for the request text. The fInitiate item
        // goes only to the alliance list and raises no flag.
        string chatTime = Global.timeFormatExceptDate(GameMain.unixtime());
        HashObject seed = GameMain.instance().getSeed();
        string strInvite = Data.getArString("AllianceHelp.RequestSent", (KArray)new object[] { (data as Hashtable)["dlv"], (data as Hashtable)["dName"] });
        Hashtable hasht = new Hashtable();
        hasht.Add("time", chatTime);
        hasht.Add("username", seed["players"]["u" + Datas.instance().tvuid()]["n"].Value);
        hasht.Add("message", strInvite);
        hasht.Add("type", "fInitiate");
        Hashtable sendInfo = hasht;
        addItem(g_itemsAlliance, sendInfo, false);
    }
    #endregion

    private static ICallable ToCallable(Action action)
    {
        // These adapters turn typed delegates into ICallable for UnityNet and the menus. Arguments
        // are cast by position, so the caller must pass them in the expected order and types.
        return new CallableAction(delegate (object[] args) { action(); });
    }

    private static ICallable ToCallable(Action<HashObject> action)
    {
        return new CallableAction(delegate (object[] args) { action((HashObject)args[0]); });
    }

    private static ICallable ToCallable(Action<string, string> action)
    {
        return new CallableAction(delegate (object[] args) { action((string)args[0], (string)args[1]); });
    }

    /// <summary>
    /// Runs the wrapped body with the raw argument array and returns null, because none of the
    /// wrapped delegates produces a value.
    /// </summary>
    private class CallableAction : ICallable
    {
        private readonly Action<object[]> body;

        public CallableAction(Action<object[]> body)
        {
            this.body = body;
        }

        public object Call(object[] args)
        {
            body(args);
            return null;
        }
    }

}
