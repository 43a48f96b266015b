/*
 * Keeps the game's mail and battle-report state. It downloads inbox, system, outbox and
 * march-report records from the server into a local SQLite store through MessageDAO. It reads that
 * store back one page at a time and turns the rows into header HashObjects, cached in three arrays
 * that the email UI indexes into. Downloads share one busy flag, so only one runs at a time, and
 * ShowList and ShowReportList must rebuild the caches before view, getMessageHeader and
 * getHeadersCount can find anything. Read, delete and empty calls write to the DAO and answer
 * through ICallable callbacks, and a malformed database is handled in one place by destroying the
 * store and restarting the game.
 */
using System;
using UnityEngine;
using fortress;
using System.Collections;
using Boo.Lang;
using UnityScript.Lang;
using Mono.Data.Sqlite;
using Array = UnityScript.Lang.Array;

[Serializable]
public class Message
{
	[System.NonSerializedAttribute]
	static Message g_instance = null;
	
	private UnityScript.Lang.Array g_inboxHeaders; //用来存储收件箱列表中缓存起来的数据
	/// <summary>
	/// Headers of the outbox page last loaded by ShowList. Each load replaces the array instead of
	/// merging into it.
	/// </summary>
	private UnityScript.Lang.Array g_outboxHeaders;
	/// <summary>
	/// ShowReportList and ShowAllianceMarchReportsList both rebuild this array, so whichever ran
	/// last decides what getMessageHeader, getHeadersCount and viewMarchReport see.
	/// </summary>
	private UnityScript.Lang.Array g_reportHeaders;

	/// <summary>
	/// Lazily creates the single instance on first access. The instance lives until the game
	/// restarts.
	/// </summary>
	public static Message getInstance()
	{
		if(g_instance == null)
		{
			g_instance = new Message();
			// On restart the static is reset to null, so the next access builds a new instance
			// with empty caches and re-reads tvuid.
			GameMain.instance().resgisterRestartFunc(new CallableAction(()=> g_instance = null));
		}
		return g_instance;
	}
	
	public static Message instance
	{
		get { return getInstance(); }
	}
	
	public Message ()
	{
		g_inboxHeaders = new UnityScript.Lang.Array();
		g_outboxHeaders = new UnityScript.Lang.Array();
		g_reportHeaders = new UnityScript.Lang.Array();
		
		// tvuid is read once here and later decides which side of a report the local player is on.
		// getMarchReportTitle reads it again from Datas on every call instead.
		tvuid = Datas.instance().tvuid();
		// Rows per page, used for every DAO page select and by CountPage, so page numbers stay
		// consistent between listing and counting.
		pageSize = 10;
	}

	private int tvuid;
	private  System.Object arStrings;
	
	private int inboxUnreadCount;
	private int reportUnreadCount;
	
	private int inobxCount;
	private int reportCount;

	private int pageSize;
	/// <summary>
	/// Set while any download (messages or reports) is in flight, and shared by all of them. A
	/// second download request returns silently until a success or exception callback clears it.
	/// </summary>
	private bool downloadMessageDoing;
	
	/// <summary>
	/// Indexes straight into the cached headers. The caller must keep _index below getHeadersCount
	/// for the same type, and an unknown type yields null.
	/// </summary>
	public HashObject getMessageHeader(int _type,int _index)
	{
		if(_type == EmailMenu.INBOX_TYPE)
		return (HashObject)g_inboxHeaders[_index];
		else if(_type == EmailMenu.REPORT_TYPE)
		return (HashObject)g_reportHeaders[_index];
		else if(_type == EmailMenu.SENT_TYPE)
		return (HashObject)g_outboxHeaders[_index];
		else
		return null;
	}
	
	/// <summary>
	/// Returns the cached array itself, not a copy. Anything the caller changes in it also shows in
	/// later lookups.
	/// </summary>
	public UnityScript.Lang.Array reportHeaders
	{
		get 
		{  
			return g_reportHeaders;
		}
	}

	public void MarkCheckedReportsAsRead(UnityScript.Lang.Array s0rids, UnityScript.Lang.Array s1rids, ICallable resultFunc)
	{
	}

	public void Action(string action, Array selectedMessageids, string boxType, ICallable resultFunc, ICallable errorFunc, Array flags)
	{
	}
	
	/// <summary>
	/// Only "inbox" and "outbox" are routed. Any other boxType does nothing, and resultFunc is
	/// never called.
	/// </summary>
	public void view(string boxType, int messageId ,ICallable resultFunc,bool  isSys)
	{
		switch(boxType)
		{
		case "inbox":
			ViewInbox(messageId,resultFunc,isSys);
			break;
		case "outbox":
			ViewOutBox(messageId,resultFunc);
			break;
		}
	}
	
	public void ViewInbox(int messageId,ICallable resultFunc,bool isSys)
	{
		// The cached isSys field is compared as an int, so the bool is turned into 1 or 0 first.
		int isSysInt = isSys ? 1:0;
		HashObject item;
		foreach(HashObject subItem in g_inboxHeaders)
		{
			item = subItem;
			// Both messageId and isSys must match, so a system message and an ordinary message
			// that share an id are kept apart. If nothing matches, resultFunc is not called.
			if(item["messageId"].Value.INT32() == messageId && item["isSys"].Value.INT32() == isSysInt)
			{
				// The content is handed to the callback before the read flag changes, and only the
				// first matching header is used.
				resultFunc.Call(new object[]{item["boxContent"]});
				if(item["messageRead"].INT32() == 0)
				{
					// The cached header is marked first, so the UI shows it as read at once. The
					// stored row is then updated, so the next page reload agrees.
					item["messageRead"].Value = "1";
					MessageDAO.getInstance().SetMessageReaded(messageId,isSys);
				}
				break;
			}
		}
	}
	
	/// <summary>
	/// Outbox messages carry no read state, so this only looks up the content by messageId.
	/// </summary>
	public void ViewOutBox(int messageId,ICallable resultFunc)
	{
		HashObject item;
		foreach(HashObject subItem in g_outboxHeaders)
		{
			item = subItem;
			if(item["messageId"].Value.INT32() == messageId)
			{
				resultFunc.Call(new object[]{item["boxContent"]});
				break;
			}
		}
	}
	
	public void viewMarchReport(int rid,int side, ICallable resultFunc)
	{
		HashObject item = null;
		HashObject result = null;
		// Reports are matched by rid alone. The first match is marked read in both the cache and
		// the store, then its boxContent is returned.
		foreach(HashObject subItem in g_reportHeaders)
		{
			item = subItem;
			if(item["rid"].Value.INT32() == rid)
			{
				if(item["messageRead"].INT32() == 0)
				{
					item["messageRead"].Value = "1";
					MessageDAO.getInstance().SetReportRead(rid);
				}
				result = item["boxContent"];
				resultFunc.Call(new object[]{result});
				break;
			}
		}
	}

	/// <summary>
	/// These three setters only update stored rows. Cached headers keep their messageRead values
	/// until the next ShowList or ShowReportList reload.
	/// </summary>
	public void SetInboxsRead(UnityScript.Lang.Array inboxIds, ICallable callback)
	{
		this._SetMessageReadInternal(inboxIds, null, null, callback);
	}
	public void SetSysboxsRead(UnityScript.Lang.Array sysIds, ICallable callback)
	{
		this._SetMessageReadInternal(null, sysIds, null, callback);
	}
	public void SetReportsRead(UnityScript.Lang.Array reportIds, ICallable callback)
	{
		this._SetMessageReadInternal(null, null, reportIds, callback);
	}
	private void _SetMessageReadInternal(UnityScript.Lang.Array inboxIds, UnityScript.Lang.Array sysIds, UnityScript.Lang.Array reportIds, ICallable callback){
		// SetMessagesReaded takes system ids first and inbox ids second, so each list is passed in
		// its own slot with null in the other.
		if(null != inboxIds)	MessageDAO.getInstance().SetMessagesReaded(null, inboxIds);
		if(null != sysIds)		MessageDAO.getInstance().SetMessagesReaded(sysIds, null);
		if(null != reportIds)	MessageDAO.getInstance().SetReportsRead(reportIds);
		// The callback runs after every non-null id list has been written. All null arguments
		// still trigger it.
		if(null != callback)	callback.Call(new object[0]);
	}


	/// <summary>
	/// Wipes every stored row of the box. The cached header arrays are left as they are, so callers
	/// refresh the list afterwards.
	/// </summary>
	public void EmptyInboxMessages(ICallable callback)
	{
		MessageDAO.getInstance().DeleteAllInbox();
		if(null != callback)	callback.Call(new object[0]);
	}
	public void EmptyReportMessages(ICallable callback)
	{
		MessageDAO.getInstance().DeleteAllReports();
		if(null != callback)	callback.Call(new object[0]);
	}
	public void EmptyOutboxMessages(ICallable callback)
	{
		MessageDAO.getInstance().DeleteAllOutbox();
		if(null != callback)	callback.Call(new object[0]);
	}

	/// <summary>
	/// Ids of zero or below are ignored, and then the callback is not called either. For a positive
	/// id the callback is invoked without a null check, so it must be supplied.
	/// </summary>
	public void DeleteMessageInbox(int messageId, bool isSys, ICallable callback)
	{
		if(messageId > 0)
		{
			MessageDAO.getInstance().DeleteInbox(messageId, isSys);
			callback.Call(new object[0]);
		}
	}
	public void DeleteMessageOutbox(int messageId, ICallable callback)
	{
		if(messageId > 0)
		{
			MessageDAO.getInstance().DeleteOutbox(messageId);
			callback.Call(new object[0]);
		}
	}
	public void DeleteReport(int messageId, ICallable callback)
	{
		if(messageId > 0)
		{
			MessageDAO.getInstance().DeleteReport(messageId);
			callback.Call(new object[0]);
		}
	}

	/// <summary>
	/// The bulk deletes all route through one helper, placing the id list in the argument slot for
	/// its box.
	/// </summary>
	public void DeleteSysMessages(Array messageIds, ICallable callback)
	{
		this._DeleteMessageInternal(null, messageIds, null, null, callback);
	}
	public void DeleteInboxMessages(Array messageIds, ICallable callback)
	{
		this._DeleteMessageInternal(messageIds, null, null, null, callback);
	}
	public void DeleteOutboxMessages(Array messageIds, ICallable callback)
	{
		this._DeleteMessageInternal(null, null, null, messageIds, callback);
	}
	public void DeleteReportMessages(Array messageIds, ICallable callback)
	{
		this._DeleteMessageInternal(null, null, messageIds, null, callback);
	}
	private void _DeleteMessageInternal(UnityScript.Lang.Array inboxIds, UnityScript.Lang.Array sysIds, UnityScript.Lang.Array reportIds, UnityScript.Lang.Array outboxIds, ICallable callback){
		// Null or empty lists are skipped, so no DAO call is made for them. The callback still
		// runs once at the end if present.
		if(null != inboxIds && inboxIds.length > 0)		MessageDAO.getInstance().DeleteInboxs(inboxIds, null);
		if(null != sysIds && sysIds.length > 0)			MessageDAO.getInstance().DeleteInboxs(null, sysIds);
		if(null != outboxIds && outboxIds.length > 0)	MessageDAO.getInstance().DeleteOutboxs(outboxIds);
		if(null != reportIds && reportIds.length > 0)	MessageDAO.getInstance().DeleteReports(reportIds);
		if(null != callback)	callback.Call(new object[0]);
	}
	
	/// <summary>
	/// Fetches a page of march reports from the server rather than the local store, and rebuilds
	/// the report cache from the reply. group and filterType are only sent when set.
	/// </summary>
	public void ShowAllianceMarchReportsList(int pageNo,string group,int filterType,ICallable resultFunc,bool isRefresh )
	{
		Hashtable hash = new Hashtable(){{"pageNo",pageNo}};
		if(group != null)
			hash["group"] = group;
		if(filterType > 0)
			hash["filterType"] = filterType;
		
		ICallable
		subFunc = new CallableAction((HashObject rslt) => {
			// Only a reply with ok true rebuilds the cache. If resultFunc is null the reply is
			// dropped, and the previous headers stay.
			if(Boo.Lang.Runtime.RuntimeServices.ToBool(rslt["ok"].Value) ){
				if(resultFunc != null){
					g_reportHeaders.clear();
					HashObject pn = rslt["arPlayerNames"];
					Array keys;
					if(rslt["arReports"] != null )
					{
						// Report keys are parsed and sorted newest id first, so an empty or
						// missing arReports gives an empty page.
						keys = _Global.GetObjectKeys(rslt["arReports"]);
					}
					else
					{
						keys = new UnityScript.Lang.Array();
					}
					
					keys = changeOrderByKey(keys);
					for(int i =0;i<keys.length;i++)
					{
						// The numeric key is turned back into the "r"-prefixed name that arReports
						// uses, for example 15 back to "r15".
						HashObject origin = rslt["arReports"]["r"+keys[i]];
						string subject = getMarchReportTitle(origin,rslt);

						HashObject seed= GameMain.instance().getSeed();
						int side;
						// For group "a" the side comes from the alliance: 1 when side1's alliance
						// is the player's own, else 0. Otherwise it is 0 when the player is side0
						// and 1 if not.
						if(group == "a")
						{
							if(origin["side1AllianceId"].INT32() == seed["allianceDiplomacies"]["allianceId"].INT32() ){
								side = 1;
							}
							else
							{
								side = 0;
							}
						}
						else
						{
							side = origin["side0PlayerId"].INT32() == tvuid ?
								0 :
									1;
						}
						
						string reportsClass = null;
						// A reportStatus of 2 marks the header unread. A missing status or any
						// other value counts as read.
						if(origin["reportStatus"] == null)
							reportsClass = "read";
						else if( origin["reportStatus"].INT32() == 2)
							reportsClass = "unread";
						else
							reportsClass = "read";
						
						string defnm = null;
						// A missing or zero side0PlayerId gives the localized enemy label.
						// Otherwise the name is looked up as "p" plus the id in arPlayerNames.
						if(origin["side0PlayerId"] == null)
							defnm = Datas.getArString("Common.Enemy");
						else
							defnm = origin["side0PlayerId"].INT32() == 0 ?
								Datas.getArString("Common.Enemy") :
								pn["p"+origin["side0PlayerId"].Value].Value as string;
						// The attacker name is read through the dotted path
						// "arPlayerNames.p<side1PlayerId>" in the reply.
						string atknm = Datas.getHashObjectValue( rslt,
						                                        "arPlayerNames.p"+
						                                        Datas.getHashObjectValue(origin,"side1PlayerId")) as string;
						
						
						HashObject header = _InitMarchReportInternal(origin);
						
						// States above 100 overwrite reportType with the state itself. Otherwise
						// reportType keeps the empty string set by the template.
						if(origin["marchTypeState"].INT32() > 100)
							header["reportType"].Value = Datas.getHashObjectValue(origin,"marchTypeState");
						header["isWin"].Value =  this.isWin(Datas.getHashObjectValue(origin,"side1AllianceId")+"",Datas.getHashObjectValue(origin,"marchTypeState")+"",seed);
						header["reportsClass"].Value = reportsClass;
						header["subject"].Value =subject;
						header["side"].Value = side;
						header["defnm"].Value = defnm;
						header["atknm"].Value = atknm;
						// A known side0 player gets the race from the "r"-prefixed entry in
						// arPlayerNames. Otherwise the fixed value 3 is used.
						if(origin["side0PlayerId"] != null && origin["side0PlayerId"].INT32() > 0 )
							header["s0Race"] = (pn["r"+origin["side0PlayerId"].Value]);
						else
							header["s0Race"].Value = 3;
						
						// s1Race keeps the template's empty string when there is no side1 player.
						if(origin["side1PlayerId"] != null && origin["side1PlayerId"].INT32() > 0 )
							header["s1Race"] = (pn["r"+origin["side1PlayerId"].Value]);
						
						g_reportHeaders.push(header);
					}
					if(resultFunc != null)
						resultFunc.Call(new object[]{rslt, g_reportHeaders});
				}
			}
			else
				if(resultFunc != null)
					resultFunc.Call(new object[]{rslt, new UnityScript.Lang.Array()}); 	
		});
		UnityNet.reqWWW("listReports.php", hash , subFunc, null);
		
	}

	/// <summary>
	/// Reads a page of reports from the local store and builds headers synchronously. resultFunc is
	/// called before this method returns unless the database is discarded or the data fails to
	/// parse.
	/// </summary>
	public void ShowReportList(int pageNo,ICallable resultFunc, ICallable exceptionCallback)
	{
		Message self = this;
		ICallable
		subFunc = new CallableAction((HashObject rslt) => {
			if(resultFunc != null){
				g_reportHeaders.clear();
				
				try
				{
					// Rows come from a Hashtable, so their order is arbitrary. The sort below
					// fixes the order.
					foreach(DictionaryEntry pair in rslt.Table)
					{
						HashObject origin = pair.Value as HashObject;
						HashObject seed= GameMain.instance().getSeed();
						
						// The side is 0 when the cached tvuid is the defender, else 1.
						int side =  origin["side0PlayerId"].INT32() == tvuid?
												0 :
												1;
						string reportsClass = null;
						// Only the exact string "1" counts as read, so any other value, including
						// missing, shows as unread.
						if("1".Equals(origin["messageRead"].Value))
							reportsClass = "read";
						else
							reportsClass = "unread";
						
						string defnm = null;
						// When boxContent has an "awar" entry, the defender shown is the alliance
						// name stored by DownLoadReports. Otherwise it is the stored player name,
						// or the enemy label when there is no player.
						if(origin["boxContent"]["awar"] != null)
							defnm = origin["s0AlcName"].Value as string;
						else if(origin["side0PlayerId"] != null &&origin["side0PlayerId"].INT32() > 0)
							defnm = origin["s0Name"].Value as string;
						else
							defnm = Datas.getArString("Common.Enemy");
						int s0Race = origin[ "s0Race"].INT32();
						int s1Race = origin[ "s1Race"].INT32();
						HashObject header = _InitMarchReportInternal(origin);
						
						// States above 100 force isWin to true and set reportType to the state.
						// Otherwise reportType is 0 and isWin is computed.
						if(origin["marchTypeState"].INT32() > 100){
							header["reportType"].Value = Datas.getHashObjectValue(origin,"marchTypeState");
							header["isWin"].Value = true;
						}else{
							header["reportType"].Value = 0;
							header["isWin"].Value = self.isWin(Datas.getHashObjectValue(origin,"side1AllianceId")+"",Datas.getHashObjectValue(origin,"marchTypeState")+"",seed);
						}
						
						// The local title variant reads names stored on the row, because there is
						// no server reply here to look them up in.
						string subject = self.getMarchReportTitleLocal(origin);
						header["reportsClass"].Value = reportsClass;
						header["subject"].Value = subject;
						header["side"].Value = side;
						header["defnm"].Value = defnm;
						header["s1Race"].Value = s1Race;
						if(s0Race > 0)
							header["s0Race"].Value = s0Race;
						else
							header["s0Race"].Value = 3;
						
						g_reportHeaders.push(header);
					}
					// Sorts by rid, highest first. For example, rids 4, 9, 7 come out as 9, 7, 4.
					g_reportHeaders.Sort((objA,objB)=>{
						return 
							(objB as HashObject)["rid"].Value.INT32()	-  
							(objA as HashObject)["rid"].Value.INT32();
					});
				}catch(Exception e)
				{
					// Any parsing failure is reported. All stored reports are then deleted so bad
					// rows cannot fail again, exceptionCallback replaces resultFunc, and the cache
					// may be left partly filled.
					UnityNet.reportErrorToServer("EmailMenu",null,"Client Exception",e.Message,false);
					
					self.EmptyReportMessages(new CallableAction(()=>{fortress.Global.Log("Report Data Exception");
						if(exceptionCallback != null)
							exceptionCallback.Call(new object[0]);
					}));
					
					return;
				}

				resultFunc.Call(new object[]{g_reportHeaders});
			}
		});

		Hashtable reports = null;
		try{
			// Only the malformed-database case is swallowed, and then nothing further runs. Any
			// other exception propagates to the caller.
			reports  = MessageDAO.getInstance().SelectReports(pageNo, pageSize);
		}catch(Exception ie){
			if(priv_onDBSQLiteException(ie))
				return ;
			else
				throw;
		}

		subFunc.Call(new object[]{new HashObject(reports)});
	}

	/// <summary>
	/// Builds the shared header shape from a raw report row. Fields left as empty strings (subject,
	/// side, defnm, reportsClass, races, isWin, reportType) must be filled by the caller.
	/// </summary>
	private HashObject _InitMarchReportInternal(HashObject r)
	{
		Hashtable header = new Hashtable(){
			{"subject", string.Empty},
			
			{"date" , fortress.Global.DateTime(r["reportUnixTime"].INT64()) },
			{"date24" ,  fortress.Global.DateTime24(r["reportUnixTime"].INT64())},
			
			{"viewStr",  "View"},
			{"rid", (Datas.getHashObjectValue(r,"marchReportId"))},
			{"side", string.Empty},
			
			{"tiletype", Datas.getHashObjectValue(r,"side0TileType")}, // 格子的类型
			{"tilelv", Datas.getHashObjectValue(r,"side0TileLevel")},
			
			{"defid", Datas.getHashObjectValue(r,"side0PlayerId")}, // 防守方id
			{"attackid", Datas.getHashObjectValue(r,"side1PlayerId")},// 攻击方id
			
			{"defAllianceId", Datas.getHashObjectValue(r,"side0AllianceId")},
			{"defnm", string.Empty},
			{"atknm", r["s1Name"]},
			{"messageRead", Datas.getHashObjectValue(r,"messageRead")},
			{"boxContent", r["boxContent"]},
			{"marchtype", Datas.getHashObjectValue(r,"marchType")},
			
			{"xcoord", Datas.getHashObjectValue(r,"side0XCoord")},
			{"ycoord", Datas.getHashObjectValue(r,"side0YCoord")},
			{"timestamp", Datas.getHashObjectValue(r,"reportUnixTime")},
			{"unread", Datas.getHashObjectValue(r,"reportStatus")},
			
			{"atkxcoord", Datas.getHashObjectValue(r,"side1XCoord")},
			{"atkycoord", Datas.getHashObjectValue(r,"side1YCoord")},
			{"reportsClass", string.Empty},
			
			{"atkCityId", Datas.getHashObjectValue(r,"side1CityId")},
			{"defCityId", Datas.getHashObjectValue(r,"side0CityId")},
			
			{"s0Race", string.Empty},
			{"s1Race", string.Empty},
			
			{"isWin", string.Empty},
			{"reportType", string.Empty},
			{"might", Datas.getHashObjectValue(r,"might")}

		};
		return new HashObject(header);
	}

	/// <summary>
	/// Loads one page of inbox or outbox messages from the local store and hands them, newest
	/// first, to resultFunc. Any boxType other than "inbox" is treated as the outbox.
	/// </summary>
	public void ShowList(string boxType, int pageNo, ICallable resultFunc, bool isRefresh, ICallable exceptionCallback)
	{
		Message self = this;
		ICallable
		subFunc = new CallableAction((HashObject result) => {
			if(null != resultFunc){
				var arr = null as Array;
				try{
					// Ordering is the only step that reads each row. A bad row ends up here, and
					// the whole box is emptied and exceptionCallback is called instead of
					// resultFunc.
					arr = self.orderArrayById(result);
				}catch(Exception e){
					UnityNet.reportErrorToServer("EmailMenu",null,"Client Exception",e.Message,false);
					if(boxType == "inbox")
						self.EmptyInboxMessages(new CallableAction(()=>{fortress.Global.Log("Report Data Exception");
							if(exceptionCallback != null)
								exceptionCallback.Call(new object[0]);
						}
						));
					else
						self.EmptyOutboxMessages(new CallableAction(()=>{fortress.Global.Log("Report Data Exception");
						if(exceptionCallback != null)
							exceptionCallback.Call(new object[0]);
					}));
					return ;
				}
				
				if(boxType == "inbox")
				{
					// The old array is cleared before being swapped out, so anyone still holding
					// the previous reference sees it empty.
					self.g_inboxHeaders.clear();
					self.g_inboxHeaders = arr;
				}
				else
				{
					self.g_outboxHeaders.clear();
					self.g_outboxHeaders = arr;
				}
				resultFunc.Call(new object[]{result, arr});
			}
		});
		
		Hashtable messages = null;
		try{
			// The DAO branch compares against the enum name, while the callback above compares
			// against the literal "inbox". Both rely on the enum member being named inbox.
			if(MessageCacheType.inbox.ToString() == boxType)
				messages  = MessageDAO.getInstance().SelectInboxMessages(pageNo, pageSize);
			else
				messages  = MessageDAO.getInstance().SelectOutBoxMessages(pageNo, pageSize);
		}catch(Exception ie){
			if(priv_onDBSQLiteException(ie))
				return ;
			else
				throw;
		}

		// The DAO result is wrapped in the same shape as a server reply (message, pageNo, ok), so
		// the callback can read it as one.
		var rslt = new Hashtable ();
		rslt["message"] = messages;
		rslt["pageNo"] = pageNo;
		rslt["ok"] = true;
		subFunc.Call(new object[]{new HashObject(rslt)});
	}

	public void DeleteCheckedReports(UnityScript.Lang.Array s0rids,UnityScript.Lang.Array s1rids, ICallable resultFunc)
	{
	}

	/// <summary>
	/// Turns keys such as "r15" into ints and returns them sorted in descending order.
	/// </summary>
	private Array changeOrderByKey(Array keys)
	{
		Array result = new UnityScript.Lang.Array();
		int tmp;
		for(int i = 0; i < keys.length; i++)
		{
			// Splitting "r15" on 'r' gives "" and "15", so element 1 is the number.
			tmp = ((keys[i]as string).Split("r"[0])[1]).INT32();
			
			result.push(tmp);
		}
		
		// Each pass moves the largest remaining value into position i. For example, 3,7,5 becomes
		// 5,7,3 and then 7,5,3.
		for(int i = 0; i < result.length; i++)
		{
			for(int j= result.length-1; j > i;j--)
			{
				if(result[i].INT32() < result[j].INT32())
				{
					tmp = (int)result[i];
					result[i] = result[j];
					result[j] = tmp;
				}
			}
		}
		return result;
	}
	
	/// <summary>
	/// No alliance data gives false. When side1's alliance equals the player's, state "0" gives
	/// false and anything else true, and the mapping is reversed otherwise.
	/// </summary>
	private bool isWin(string side1Alliance, string marchStateType,HashObject seed)
	{
		if(seed["allianceDiplomacies"] != null)
		{
			if(Boo.Lang.Runtime.RuntimeServices.EqualityOperator(side1Alliance, seed["allianceDiplomacies"]["allianceId"].Value))
			{
				if(marchStateType == "0")
					return false;
				else
					return true;
			}
			else
			{
				if(marchStateType == "0")
					return true;
				else
					return false;
			}
		}else{
			
			return false;
		}
	}
	
	private String getMarchReportTitleLocal(HashObject report)
	{
		return getMarchReportTitle(report,null);
	}
	
	/// <summary>
	/// With rslt present, names come from the server reply's lookup tables. With null, they come
	/// from fields stored on the row by DownLoadReports.
	/// </summary>
	private String getMarchReportTitle(HashObject report,HashObject rslt)
	{
		String title = string.Empty;
		int uid =  Datas.instance().tvuid();
		int side1 = report["side1PlayerId"].INT32() ;
		int side0 = report["side0PlayerId"].INT32() ;

		// The first branch builds titles for reports where the local player is side1. The title
		// starts with that player's name in brackets, and march types not listed leave an empty
		// title.
		if(uid == side1)
		{
			string name = string.Empty ;
			if(rslt!= null)
			{
				name =rslt["arPlayerNames"]["p"+side1].Value as string;
			}
			else
			{
				name = report["s1Name"].Value as string;
			}
			int type = report["marchType"].INT32();
			switch(type)
			{
			case 1:
			{
				// States above 100 use the returned-from wording with the target coordinates.
				// Otherwise the transported wording is used.
				if(report["marchTypeState"].INT32() > 100)
					title =  "("+name+") "+ Datas.getArString("ModalMessagesViewReports.ReturnedFrom")+" "+"("+report["side0XCoord"].Value+","+report["side0YCoord"].Value+")";
				else
					title = "("+name+") "+ Datas.getArString("Common.Transported")+" "+"("+report["side0XCoord"].Value+","+report["side0YCoord"].Value+")";
				break;
			}
			case 10:
			case 17:
			{
				// When boxContent has a level id, the level name comes from PVEManager. Without
				// one, the coordinates are printed as chapter and map numbers.
				if(report["boxContent"] != null && report["boxContent"]["lid"] != null )
				{
					long pveid = report["boxContent"]["lid"].INT64();
					int ct = PVEManager.instance().GetCampaignTypeByMarch(type);
					string lvname = PVEManager.instance().GetLevelName(pveid, ct);
					title = "("+name+") "+ Datas.getArString("Common.Attacked")+" "+(lvname);
				}
				else
					title = "("+name+") "+ Datas.getArString("Common.Attacked")+" Chapter "+report["side0XCoord"].Value + "  Map " + report["side0YCoord"].Value +" Level ";
				
				break;
			}
			case 16:
			{
				title = "("+name+") "+ Datas.getArString("Common.Attacked")+" "+(Datas.getArString("WorldBoss.PageTitle"));
				break;
			}
			case 11:
			{
				string alcBoss = Datas.getArString("ModalTitle.AllianceBoss");
				title = "("+name+") "+ Datas.getArString("Common.Attacked")+" "+(alcBoss);
				
				break;
			}
			case 4:
			{
				string tileName = string.Empty;
				// Checked in order: a returning march first, then tile type 60 via
				// getMineReportTitle, then type 51 with no defender, then type 51 with a defender,
				// and finally a terrain name from parseTileType.
				if(report["marchTypeState"].INT32() > 100)
					title = "("+name+") "+ Datas.getArString("ModalMessagesViewReports.ReturnedFrom")+" "+"("+report["side0XCoord"].Value+","+report["side0YCoord"].Value+")";
				else
				if(report["side0TileType"].INT32() == 60)
					title =  "("+name+") "+this.getMineReportTitle(report);
				else if(report["side0TileType"].INT32() == 51 && side0 == 0)
				{
					tileName = Datas.getArString("Common.BarbarianCamp");
					title = "("+name+") "+ Datas.getArString("Common.Attacked")+" "+"("+report["side0XCoord"].Value+","+report["side0YCoord"].Value+") - "+tileName+" "+Datas.getArString("Common.Lv")+report["side0TileLevel"].Value;
				}
				else if(report["side0TileType"].INT32() == 51)
					title = "("+name+") "+ Datas.getArString("Common.Attacked")+" "+"("+report["side0XCoord"].Value+","+report["side0YCoord"].Value+")";
				else
				{
					tileName = this.parseTileType( report["side0TileType"].INT32());
					title = "("+name+") "+ Datas.getArString("Common.Attacked")+" "+"("+report["side0XCoord"].Value+","+report["side0YCoord"].Value+") - "+tileName+" "+Datas.getArString("Common.Lv")+report["side0TileLevel"].Value;
				}
				
				break;
			}
			case 14: 
			case 13:
			{
				title = "("+name+") "+ Datas.getArString("Common.Attacked")+" ("+report["side0XCoord"].Value+","+report["side0YCoord"].Value+")";
				break;
			}
			case 3:
			{
				title = "("+name+") "+ Datas.getArString("Common.Scouted")+" ("+report["side0XCoord"].Value+","+report["side0YCoord"].Value+")";
				break;
			}
			case 5:
			{
				string fromCityName =GameMain.instance().getCityNameById(report["side1CityId"].INT32());
				string toCityName = GameMain.instance().getCityNameById(report["side0CityId"].INT32());
				// The reassign title names the source and target cities and uses no player name.
				title = Datas.getArString("ModalMessagesViewReports.ReassignFrom") +" "+ fromCityName +" "+ Datas.getArString("Common.To")+" "+toCityName;
				
				break;
			}
			default:
				break;
			}
		}
		else
		{
			// The second branch covers reports where the player is not side1. Those titles read as
			// side0 acted on by side1, with both player and city names.
			string cName = string.Empty;
			string name0 = string.Empty;
			string name1 = string.Empty;
			string cName1 = string.Empty;
			if(rslt != null)
			{
				cName =rslt["arCityNames"]["c"+report["side0CityId"].Value].Value as string;
				name0= rslt["arPlayerNames"]["p"+side0].Value as string;
				name1= rslt["arPlayerNames"]["p"+side1].Value as string;
				cName1 =rslt["arCityNames"]["c"+report["side1CityId"].Value].Value as string;
			}
			else
			{
				cName= report["s0CityName"].Value as string;
				name0 = report["s0Name"].Value as string;
				name1 = report["s1Name"].Value as string;
				cName1= report["s1CityName"].Value as string;
			}
			
			// Names longer than 12 characters are cut to 9 plus "...". A 15-character name
			// therefore becomes 12 characters, while exactly 12 is kept.
			if(cName.Length > 12)
				cName = cName.Substring(0,9)+"...";
			if(name0.Length > 12)
				name0 =name0.Substring(0,9)+"...";
			if(name1.Length >12)
				name1 =name1.Substring(0,9)+"...";
			if(cName1.Length > 12)
				cName1 = cName1.Substring(0,9)+"...";
			
			int type = report["marchType"].INT32();
			switch(type)
			{
			case 1:
				title = "("+name0+" "+cName+") "+  Datas.getArString("Common.TransportedFrom") +" "+name1+" ("+ cName1+")";
				break;
			case 10:
			case 17:
			case 4:
				title = "("+name0+" "+cName+") "+  Datas.getArString("Common.AttackedBy")+" "+name1+" ("+cName1+")";
				break;
			case 3:
				title = "("+name0+" "+cName+") "+  Datas.getArString("Common.ScoutedBy")+" "+name1+" ("+cName1+")";
				break;
			default:
				break;
			}
		}

		return title;
	}
	
	/// <summary>
	/// Defaults to the attacked wording and the common cavern name. A "minerals" entry switches the
	/// wording to gains-from, and tileCate 2 switches the cavern name.
	/// </summary>
	private String getMineReportTitle(HashObject reportObj)
	{
		string title = String.Empty;
		string mineType = Datas.getArString("TileConquest.CommonGoblinsCavern");
		string locationStatus = Datas.getArString("Common.Attacked");
		if(	reportObj["boxContent"] !=  null)
		{
			if(reportObj["boxContent"]["minerals"] != null)
			locationStatus = Datas.getArString("TileConquest.GainsFrom");
			if(reportObj["boxContent"]["tileCate"] != null)
			{
				if(reportObj["boxContent"]["tileCate"].INT32() == 2 )
					mineType = Datas.getArString("TileConquest.ExtraordinaryGoblinsCavern");
			}
		}
		title = locationStatus+" ("+reportObj["side0XCoord"].Value+","+reportObj["side0YCoord"].Value+") - "+mineType;
		return title;
	}

	/// <summary>
	/// Unlisted tile types return an empty string, so the title then ends with only the level text.
	/// </summary>
	private string parseTileType(int _type)
	{
		string type = string.Empty;
		switch(_type)
		{
		case 0:
			type = Datas.getArString("Common.Bog");
			break;
		case 10:
			type = Datas.getArString("Common.Grassland");
			break;
		case 11:
			type = Datas.getArString("Common.Lake");
			break;
		case 20:
			type = Datas.getArString("Common.Woods");
			break;
		case 30:
			type = Datas.getArString("Common.Hills");
			break;
		case 40:
			type = Datas.getArString("Common.Mountain");
			break;
		case 50:
			type = Datas.getArString("Common.Plain");
			break;
		default:
			break;
		}
		return type;
	}
	/// <summary>
	/// The request array order is recipient, subject, body, then the fixed "COMPOSED_MAIL" tag.
	/// resultFunc only fires on an ok reply, so failures produce no callback.
	/// </summary>
	public void SendMessage(string _to, string _subject, string _message, ICallable resultFunc)
	{
		var parm = new UnityScript.Lang.Array();
		parm.Add(_to);
		parm.Add(_subject);
		parm.Add(_message);
		parm.Add("COMPOSED_MAIL");
		ICallable
		subFunc = new CallableAction((HashObject result) => {
			if(Boo.Lang.Runtime.RuntimeServices.ToBool(result["ok"].Value) && resultFunc != null)
			{
				resultFunc.Call(new object[]{result});
			}
		});
		UnityNet.reqSend (parm, subFunc, null);
	}
	
	/// <summary>
	/// Collects the rows of result["message"] and sorts them by unixTime, newest first.
	/// </summary>
	private Array orderArrayById(HashObject result)
	{
		var arr = new Array();
		var arr2 = new Array();
		
		var hob = null as HashObject;
		foreach(DictionaryEntry pair in result["message"].Table)
		{
			hob = pair.Value as HashObject;
			arr.push(hob);
		}
		arr.Sort( (comparea, compareb)=>{
			
			var a = comparea as HashObject;
			var b = compareb as HashObject;
			
			var atime = a["unixTime"].Value.INT64();
			var btime = b["unixTime"].Value.INT64();
			return  btime.CompareTo(atime);
		});
		return arr;
	}
	
	/// <summary>
	/// Requests the server rows for one box, passing the highest id already stored for it. The
	/// reply goes to callback unparsed.
	/// </summary>
	private void _DownLoadMessages(MessageCacheType type, ICallable callback)
	{
		if(downloadMessageDoing)
			return;
		downloadMessageDoing = true;
		MessageStatistics statistics = MessageDAO.getInstance().MessageStatistics;
		var sendArr = new UnityScript.Lang.Array ();
		sendArr [0] = "GET_ALL_MESSAGES_FOR_USER_INBOX";
		sendArr [1] = type.ToString ();
		// The report type has no case here, so sendArr[2] stays unset for it. Reports go through
		// DownLoadReports instead.
		switch (type) {
		case MessageCacheType.inbox: 
				sendArr [2] = statistics.InboxMaxId;
				break;
		case MessageCacheType.sysbox:
				sendArr [2] = statistics.SysMaxId;
				break;
		case MessageCacheType.outbox:
				sendArr [2] = statistics.OutboxMaxId;
				break;
		}
		sendArr [3] = -1;
		ICallable subFunc = new CallableAction((HashObject result)=>
		{
			// The busy flag is cleared before the callback runs, so the callback may start another
			// download.
			downloadMessageDoing = false;
			callback.Call(new object[]{result});
		});
		ICallable exceptionFunc = new CallableAction(()=>
		{
			downloadMessageDoing = false;
		});
		UnityNet.reqNewShowList(sendArr,subFunc, exceptionFunc);
	}

	/// <summary>
	/// Returns true only for a SqliteException whose message starts with the malformed-image text.
	/// It then destroys the store and shows an error whose confirm action restarts the game.
	/// Callers stop on true and rethrow on false.
	/// </summary>
	private bool priv_onDBSQLiteException(Exception normalException)
	{
		Global.Log(normalException.Message);
		
		SqliteException se = normalException as SqliteException;
		if(se == null)
			return false;
		var exceStr = "The database disk image is malformed";
		// The length check comes first so that Substring cannot throw on a shorter message.
		if(se.Message.Length < exceStr.Length ||
		   se.Message.Substring(0, exceStr.Length) != exceStr)
			return false;

		MessageDAO.getInstance().DestroyDB();
		
		ErrorMgr.instance().PushError(string.Empty, Datas.getArString("Error.err_1"), 
		                                       true, string.Empty, 
		                                       new CallableAction(()=>GameMain.instance().restartGame()));
		
		return true;
	}

	/// <summary>
	/// Downloads new inbox or system messages and inserts them into the store. isSys chooses both
	/// the box requested and the insert target.
	/// </summary>
	public void DownLoadInboxs(bool isSys, ICallable callback)
	{
		ICallable priv_func = new CallableAction((HashObject rawData) =>
		{
			UnityScript.Lang.Array msgs = new UnityScript.Lang.Array();
			foreach(DictionaryEntry originMsg in rawData["message"].Table)
			{
				var msgHash = (HashObject)originMsg.Value;
				msgs.Add(msgHash);
			}
			
			try{
				// If the database is found malformed, the store is destroyed and the callback is
				// skipped.
				MessageDAO.getInstance().InsertInboxMessage(msgs, isSys);
			}catch(Exception ie){
				if(priv_onDBSQLiteException(ie))
					return ;
				else
					throw;
			}

			if(callback != null)	callback.Call(new object[0]);
		});

		var cbtype = MessageCacheType.inbox;
		if(isSys)	cbtype = MessageCacheType.sysbox;
		this._DownLoadMessages(cbtype, priv_func);
	}
	
	/// <summary>
	/// Same flow as DownLoadInboxs, but for the outbox, which has no system variant.
	/// </summary>
	public void DownLoadOutboxs(ICallable callback)
	{
		ICallable priv_func = new CallableAction((HashObject rawData) =>
		{
			UnityScript.Lang.Array msgs = new UnityScript.Lang.Array();
			foreach(DictionaryEntry originMsg in rawData["message"].Table)
			{
				var msgHash = (HashObject)originMsg.Value;
				msgs.Add(msgHash);
			}
			
			try{
				MessageDAO.getInstance().InsertOutBoxMessage(msgs);
			}catch(Exception ie){
				if(priv_onDBSQLiteException(ie))
					return ;
				else
					throw;
			}
			if(callback != null)	callback.Call(new object[0]);
		});
		this._DownLoadMessages(MessageCacheType.outbox, priv_func);
	}

	/// <summary>
	/// A malformed database still triggers cleanup and the restart prompt, but the exception is
	/// always rethrown, so callers of this property must expect it.
	/// </summary>
	public MessageStatistics MessageStatistics
	{
		get{
			try{
				return MessageDAO.getInstance().MessageStatistics;
			}catch(Exception ie){
				priv_onDBSQLiteException(ie);
				throw;
			}
		}
	}

	public int getHeadersCount(int _type)
	{
		if(_type == EmailMenu.INBOX_TYPE)
			return g_inboxHeaders.length;
		else if(_type == EmailMenu.REPORT_TYPE)
			return g_reportHeaders.length;
		else if(_type == EmailMenu.SENT_TYPE)
			return g_outboxHeaders.length;
		else
			return 0;
	}

	/// <summary>
	/// The page count comes from the stored statistics and pageSize. Any other box type, including
	/// sysbox, gives 0.
	/// </summary>
	public int CountPage(MessageCacheType _type)
	{
		if(_type == MessageCacheType.inbox)
			return this.MessageStatistics.InboxPageCount(pageSize);
		else if(_type == MessageCacheType.outbox)
			return this.MessageStatistics.OutboxPageCount(pageSize);
		else if(_type == MessageCacheType.report)
			return this.MessageStatistics.ReportPageCount(pageSize);
		else
			return 0;
	}

	/// <summary>
	/// Downloads report rows newer than the stored maximum. Each row is enriched with names before
	/// it is inserted, so the local title and header builders can work without the server reply.
	/// </summary>
	public void DownLoadReports(ICallable callback)
	{
		if(downloadMessageDoing)
			return;
		downloadMessageDoing = true;
		
		// The map attack view is refreshed before any report is processed.
		ICallable subFunc = new CallableAction((HashObject rawData) => {
			GameMain.instance().MapAttackRefresh();
			
			HashObject playerNames = rawData["arPlayerNames"];
			HashObject allianceName = rawData["arAllianceNames"];
			HashObject cityNames = rawData["arCityNames"];
			
			UnityScript.Lang.Array reports = new UnityScript.Lang.Array();

			foreach(DictionaryEntry originMsg in rawData["arReports"].Table)
			{
				HashObject originMsgValue = (HashObject)originMsg.Value;
				// Names are looked up by prefix plus id. For example, side0PlayerId 42 reads "p42"
				// for the name and "r42" for the race, and alliances and cities use "a" and "c".
				if(originMsgValue["side0AllianceId"] != null && originMsgValue["side0AllianceId"].INT32() > 0 )
					originMsgValue["s0AlcName"] = allianceName["a"+originMsgValue["side0AllianceId"].Value];
				if(originMsgValue["side1AllianceId"] != null && originMsgValue["side1AllianceId"].INT32() > 0 )
					originMsgValue["s1AlcName"] = allianceName["a"+originMsgValue["side1AllianceId"].Value];
				
				if(originMsgValue["side0PlayerId"] != null && originMsgValue["side0PlayerId"].INT32() > 0 )
				{
					originMsgValue["s0Name"] = playerNames["p"+originMsgValue["side0PlayerId"].Value];
					originMsgValue["s0Race"] = playerNames["r"+originMsgValue["side0PlayerId"].Value];
				}
				
				if(originMsgValue["side1PlayerId"] != null && originMsgValue["side1PlayerId"].INT32() > 0 )
				{
					originMsgValue["s1Name"] = playerNames["p"+originMsgValue["side1PlayerId"].Value];
					originMsgValue["s1Race"] = playerNames["r"+originMsgValue["side1PlayerId"].Value];
				}
				
				if(originMsgValue["side0CityId"] != null && originMsgValue["side0CityId"].INT32() > 0 )
					originMsgValue["s0CityName"] = cityNames["c"+originMsgValue["side0CityId"].Value];
				if(originMsgValue["side1CityId"] != null && originMsgValue["side1CityId"].INT32() > 0 )
					originMsgValue["s1CityName"] = cityNames["c"+originMsgValue["side1CityId"].Value];
				
				reports.Add(originMsgValue);
			}
			
			try{
				MessageDAO.getInstance().InsertReportMessage(reports);
			}catch(Exception ie){
				if(priv_onDBSQLiteException(ie))
					return ;
				else
					throw;				
			}finally{
				// The finally block clears the busy flag whether the insert succeeds, is
				// swallowed, or rethrows. The callback only runs after a successful insert.
				downloadMessageDoing = false;
			}
			if(callback != null)	callback.Call(new object[0]);

		});

		ICallable exceptionFunc = new CallableAction(()=>
		{
			downloadMessageDoing = false;
		});
	// Element 0 is the highest stored report id, and the two "-1" values fill the remaining
	// request slots.
	Array reportParms = new UnityScript.Lang.Array();
	reportParms [0] = this.MessageStatistics.ReportMaxId;
	reportParms [1] = "-1";
	reportParms [2] = "-1";

	UnityNet.reqNewShowMarchReportsList(reportParms, subFunc, exceptionFunc);

	}

	/// <summary>
	/// Adapts lambdas to ICallable so they can be passed to UnityNet, the DAO callbacks and the UI.
	/// Call always returns null.
	/// </summary>
	private class CallableAction : ICallable
	{
		private System.Action<object[]> body;

		public CallableAction(System.Action action)
		{
			body = args => action();
		}

		public CallableAction(System.Action<HashObject> action)
		{
			// Only the first argument is passed on, cast to HashObject. Missing arguments or a
			// value of another type yield null.
			body = args => action(args != null && args.Length > 0 ? args[0] as HashObject : null);
		}

		public object Call(object[] args)
		{
			body(args);
			return null;
		}
	}
}
