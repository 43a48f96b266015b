/*
 * Keeps numbered, timed queues of QueueItem and a cached list of map bookmarks kept in step with
 * the server. BaseQueueMgr creates a BaseQueue the first time a queue id is used, and stores it
 * both in a hash keyed by Global.ENG plus the id and in an array that updateQueue walks. Each
 * queue keeps an item only while its remaining time is positive and reports additions and removals
 * through the manager's virtual hooks. Bookmark is a lazily created singleton that the game
 * restart callback clears; it builds infoArray from the seed's cities plus the server's bookmark
 * list, then edits it after server replies.
 */
using UnityEngine;
using System.Collections;
using fortress;
using UnityScript.Lang;
using Boo.Lang;
using Boo.Lang.Runtime;


[System.Serializable]
public class BaseQueueMgr
{
	//保存队列的hash
	protected Hashtable queueHash;
	//保存队列的array
	protected Array queueArray;
	
	public BaseQueueMgr(){
		//初始化
		queueHash=new Hashtable();
		queueArray=new Array();
	}
	//队列中添加了项时触发
	//在子类中重载此方法来对派生队列添加和删除的处理,如修改ui
	public virtual void queueItemAdded(QueueItem qItem,int qId){
	}
	//队列中删除了项时触发
	//在子类中重载此方法来对派生队列添加和删除的处理,如修改ui
	public virtual void queueItemRemoved(QueueItem qItem,int qId){
	}
	//清除所有队列
	public virtual void clearAll(){
		//重新初始化队列hash
		queueHash=new Hashtable();
		//重新初始化队列数组
		queueArray=new Array();
	}
	//用于创建派生队列类型的接口
	//在子类中可以用new 创建队列保存一些绑定属性,如队列的容量
	public virtual BaseQueue creatQueueClass(int qId){
		return new BaseQueue();
	}
	//获取队列qId中的第itemIndex位置的项(可能为空)
	public virtual QueueItem getItemAtQueue(int itemIndex,int qId){
		BaseQueue queue=null;
		queue=getQueue(qId);
		if(queue==null)
			return null;
		return queue.getItemAt(itemIndex);
	}
	//获取队列
	public virtual BaseQueue getQueue(int qId){
		// The key must be built the same way as in getAndCreatQueue; an id that was never used
		// gives null because of the as cast.
		return queueHash[Global.ENG+qId]as BaseQueue;
	}
	//队列是否满
	public virtual bool isQueueFull(int qId){
		// This goes through getAndCreatQueue, so asking about an unknown id registers a new empty
		// queue as a side effect.
		BaseQueue queue=getAndCreatQueue(qId);
		return queue!=null?queue.isFull:false;
	}
	//添加一个项到队列qId
	public virtual bool add2Queue(QueueItem qItem,int qId){
		BaseQueue queue=getAndCreatQueue(qId);
		return queue.addItem(qItem);
	}
	//将一个项qItem移出队列q_Id
	public virtual bool cancelQueue(QueueItem qItem,int qId){
		BaseQueue queue=getQueue(qId);
		// An unknown id returns false and, unlike isQueueFull, creates no queue.
		return queue!=null&&queue.cancelItem(qItem);
	}
	//更新队列数据
	public virtual void updateQueue(){
		// Each registered queue is refreshed once per call, and its expired items fire
		// queueItemRemoved.
		for(int i=queueArray.length-1;i>=0;i--)
			(queueArray[i] as BaseQueue).updateItems();
	}
	//获取某个队列
	protected virtual BaseQueue getAndCreatQueue(int qId){
		BaseQueue queue=getQueue(qId);
		//队列不存在则创建
		if(queue==null){
			// queueId and queueMgr are set only after creatQueueClass returns, so a subclass
			// constructor cannot read them yet.
			queue=creatQueueClass(qId);
			queue.queueId=qId;
			//把自己绑到队列类上,扩展类可能使用该引用处理参数
			queue.queueMgr=this;
			queueHash[Global.ENG+qId]=queue;
			queueArray.push(queue);
		}
		return queue;
	}
}

[System.Serializable]
public class BaseQueue
{
	//项列表
	protected Array queueList;
	protected int max_num;
	//管理器引用
	public BaseQueueMgr queueMgr;
	public int queueId;
	
	public BaseQueue(){
		queueList= new Array();
		queueMgr=new BaseQueueMgr();
		// -1 means no limit; because isFull requires max_num > 0, a value of 0 also means
		// unlimited.
		max_num=-1;
	}
	
	//自定义排序,仿数组表排序...
	public virtual void Sort(ICallable comparer) 
	{
		// Selection sort: a true result from comparer(currentMin, candidate) makes the candidate
		// the new minimum. With the comparer a > b on [3,1,2]: pass 0 picks 1, giving [1,3,2];
		// pass 1 picks 2, giving [1,2,3].
		if(comparer==null)return;
		for(int i=0;i<queueList.length;i++) 
		{
			int minIndex = i;
			object minValue = queueList[i];
			for(int j = i; j < queueList.length; j++) 
			{
				if(RuntimeServices.ToBool(comparer.Call(new object[]{queueList[minIndex], queueList[j]}))) {
					minIndex = j;//比较左边的小值则移动右边比较下一个
				}
			}
			//交换数组元素
			queueList[i]=queueList[minIndex];
			// minValue was saved before the inner loop, so this swap still works when minIndex
			// equals i.
			queueList[minIndex]=minValue;
		}
	}
	//获取列表
	public virtual Array GetData(){
		return queueList;
	}
	//设置队列能存在的最大项数
	//超过自己会被自动清除
	public virtual void setMaxItemNum(int n){
		max_num=n;
	}
	//队列是否满
	public virtual bool isFull{
		// For example, max_num 3 with 3 items is full, while max_num -1 is never full.
		get{return max_num>0&&max_num<=queueList.length;}
	}
	//添加一个项
	public virtual bool addItem(QueueItem qItem){
		//判断空间是否足够
		if(isFull){
			return false;
		}
		//计算时间
		qItem.calcRemainingTime();
		// The capacity check runs before the time is computed, so a full queue rejects even an
		// item that has already finished.
		if(qItem.timeRemaining>0){
			queueList.push(qItem);
			queueMgr.queueItemAdded(qItem,queueId);
			return true;
		}else{
			//上次游戏退出的项目,已经建造（升级）完成
			//只调用添加后刷新即可
			queueMgr.queueItemRemoved(qItem,queueId);
		}
		return false;
	}
	//删除一个项
	public virtual bool cancelItem(QueueItem qItem){
		//从队列中删除
		for(int i=0;i<queueList.length;i++){
			// Only the first matching entry is removed, and removal fires no queueItemRemoved
			// hook.
			if(qItem==queueList[i]){
				queueList.RemoveAt(i);
				return true;
			}
		}
		return false;
	}
	//刷新
	public virtual void updateItems(){
		QueueItem itemItem=null;
		for(int i=0;i<queueList.length;i++){
			itemItem=queueList[i] as QueueItem;
			//在队列中删除剩余时间<=0的项
			if(itemItem.timeRemaining>0)
				itemItem.calcRemainingTime();
			// An item already at zero is not recalculated; it is dropped on this pass.
			if(itemItem.timeRemaining<=0){
				//删除
				queueList.RemoveAt(i);
				// Stepping i back keeps the item that shifted into slot i from being skipped; the
				// hook runs after removal, so it sees the list without the item.
				i--;
				queueMgr.queueItemRemoved(itemItem,queueId);
			}
		}
	}
	//获取引用
	public virtual Array itemList{
		get{return queueList;}
	}
	//获取i位置的项
	public virtual QueueItem getItemAt(int i){
		// An index past the end gives null instead of throwing.
		return queueList!=null&&queueList.length>i?queueList[i]as QueueItem:null;
	}
}


[System.Serializable()]
public class Bookmark
{
	/// <summary>
	/// The shared instance is kept out of serialization.
	/// </summary>
	[System.NonSerialized()]
	private static Bookmark singleton = null;

	private HashObject seed ;
	private Array infoArray ;

	public static Bookmark instance()
	{
		if (singleton == null)
		{
			singleton = new Bookmark();
			// The restart hook drops the instance, so the next instance() call starts with no
			// infoArray and no seed.
			GameMain.instance().resgisterRestartFunc(new BookmarkCallback(() => { singleton = null; }));
		}
		return singleton;
	}

	public void init(HashObject sd)
	{
		seed = sd ;
	}
	
	public Array getBookmarks(bool isSorted)
	{
		// Sorting is skipped when the caller passes true. Otherwise attachInfo sorts descending
		// because the comparison is negated, and name sorts ascending within equal attachInfo. Own
		// cities carry a non-empty attachInfo, so they come before server bookmarks, whose
		// attachInfo is empty. A list that was never loaded returns null.
		if (infoArray != null && !isSorted)
			infoArray.Sort(delegate(object left, object right) {
			BookmarkItemInfo obja = left as BookmarkItemInfo;
			BookmarkItemInfo objb = right as BookmarkItemInfo;
			if (obja.attachInfo != objb.attachInfo)
			{
				return -string.Compare(obja.attachInfo, objb.attachInfo);
			}
			else
				return string.Compare(obja.name, objb.name);
		});
		return infoArray ;
	}


	public void setLocationsChanged(ICallable okCallback, ICallable errorFunc)
	{
		if (infoArray != null && infoArray.length > 0)
		{			
			Array tileIdList = new Array();
			Array nameList = new Array();
			Array typeList = new Array();

			foreach (BookmarkItemInfo info in infoArray)
			{
				if (info != null && info.IsChanged())
				{
					tileIdList.Add(info.tileId);
					nameList.Add(info.name);
					// Three flags per changed entry make typeList three times as long: two entries
					// give, for example, "1,0,0,0,1,0".
					typeList.Add(info.isFavorite ? 1 : 0);
					typeList.Add(info.isFriendly ? 1 : 0);
					typeList.Add(info.isHostile ? 1 : 0);
					// Change flags are cleared before the request is sent; on error the list is
					// discarded so the server state is loaded again.
					info.ResetChangeStatus();
				}
				info.editing = false ;
			}
			if (tileIdList.length > 0)
			{
				Array reqParam = new Array();
				reqParam.Add("BOOKMARK_LOCATION");
				reqParam.Add(tileIdList.join(","));
				reqParam.Add(nameList.join(","));
				reqParam.Add(typeList.join(","));
				
				UnityNet.reqSetBookmarkLocation(reqParam, 
				                                new BookmarkCallback(delegate(HashObject result) 
				                      {
					// okCallback gets true only after a request was sent and succeeded; it gets
					// false when nothing changed or the list is empty.
					if (okCallback != null)
						okCallback.Call(new object[]{true});
				}),
				new BookmarkCallback(delegate(string errorMsg, string errorCode) 
				{
					infoArray = null ;
					if (errorFunc != null)
						errorFunc.Call(new object[]{errorMsg, errorCode});
				}));
			}
			else
			{
				if (okCallback != null)
					okCallback.Call(new object[]{false});
			}
		}
		else
		{
			if (okCallback != null)
				okCallback.Call(new object[]{false});
		}
	}

	public void setLocation(string tileId, string bookmarkName, 
							string x, string y, Array types,  
	                        ICallable okCallback)
	{
		if (infoArray != null)
		{
			foreach (object obj in infoArray)
			{
				BookmarkItemInfo info = obj as BookmarkItemInfo;
				// Coordinates are compared as strings. A duplicate shows an error and returns
				// without a request or okCallback.
				if (info.x == x
					&& info.y == y)
				{
					ErrorMgr.instance().PushError(string.Empty, Data.getArString("Error.err_405"));
					return ;
				}
			}
		}
		Array reqParam = new Array();
		reqParam.Add("BOOKMARK_LOCATION");
		reqParam.Add(tileId);
		// A null name is sent as an empty string.
		reqParam.Add(string.IsNullOrEmpty(bookmarkName)? string.Empty : bookmarkName);
		reqParam.Add(types.join(","));
		
		UnityNet.reqSetBookmarkLocation(reqParam, new BookmarkCallback(delegate(HashObject result) 
		                                {
			// The new entry is only added locally to a loaded list; a null one, or the empty one
			// that moveCityTo or changeCityName leave, is loaded again with it from the server.
			if (infoArray != null && infoArray.length > 0)
			{
				BookmarkItemInfo info = new BookmarkItemInfo();
				info.id = Global.INT32(result["bid"]);
				info.name = bookmarkName;
				info.permitDel = true;
				info.x = x;
				info.y = y;
				// types needs at least three entries, in the order favorite, friendly, hostile,
				// matching the order joined into the request.
				info.isFavorite = RuntimeServices.EqualityOperator(types[0], 1);
				info.isFriendly = RuntimeServices.EqualityOperator(types[1], 1);
				info.isHostile = RuntimeServices.EqualityOperator(types[2], 1);
				info.tileId = tileId;
				infoArray.Push(info);
			}
			if (okCallback != null)
				okCallback.Call(new object[0]);
		}), new BookmarkCallback(delegate(string errorMsg, string errorCode)
		{
			// On failure only an error is shown; okCallback is not called.
			ErrorMgr.instance().PushError(string.Empty, UnityNet.localError(errorCode, errorMsg));
		}));
	}
	
	public void reqServerBookmarks(ICallable okCallback)
	{
		// A non-empty list is reused. An empty list, such as the one moveCityTo leaves, triggers a
		// fresh request. No error callback is passed.
		if(infoArray != null && infoArray.length > 0)
		{
			if(okCallback != null)
				okCallback.Call(new object[0]);
			return;
		}
		Array reqParam = new Array();
		reqParam.Add("GET_BOOKMARK_INFO");
		UnityNet.reqBookmarkInfo( reqParam, new BookmarkCallback(delegate(HashObject result) 
		                         {
			infoArray = new Array();
			BookmarkItemInfo tmpInfo = null;

			// Own cities take name, x and y from keys ENG+1 to ENG+3. They keep id 0 and permitDel
			// false, so they are not deletable bookmarks.
			Array cities = (Array)(object[])Global.GetObjectValues(seed["cities"]);
			foreach (object city in cities)
			{
				tmpInfo = new BookmarkItemInfo();
				tmpInfo.name = ((city as HashObject)[Global.ENG + 1].Value) as string;
				tmpInfo.x = ((city as HashObject)[Global.ENG + 2].Value) + string.Empty;
				tmpInfo.y = ((city as HashObject)[Global.ENG + 3].Value) + string.Empty;
				tmpInfo.attachInfo = Data.getArString("bookmark.BookmarkYourCity");
				infoArray.Push(tmpInfo);
			}
			
			Array infoList = (Array)(object[])Global.GetObjectValues(result["bookmarkInfo"]);
			foreach (object info in infoList)
			{
				tmpInfo = new BookmarkItemInfo();
				tmpInfo.name = (info as HashObject)["name"].Value as string;
				tmpInfo.x = (info as HashObject)["xCoord"].Value as string;
				tmpInfo.y = (info as HashObject)["yCoord"].Value as string;
				tmpInfo.id = Global.INT32((info as HashObject)["bookmarkId"]);
				tmpInfo.permitDel = true;
				// The server sends flags as strings, and only "1" counts as set.
				tmpInfo.isFavorite = ((info as HashObject)["isFavorite"].Value as string) == "1";
				tmpInfo.isFriendly = ((info as HashObject)["isFriendly"].Value as string) == "1";
				tmpInfo.isHostile = ((info as HashObject)["isHostile"].Value as string) == "1";
				tmpInfo.tileId = (info as HashObject)["tileId"].Value as string;
				infoArray.Push(tmpInfo);
			}
			if(okCallback != null)
				okCallback.Call(new object[0]);
		}), null);
	}
	
	public void deleteBookmark(Array bid, ICallable okFunction)
	{
		Array reqParam = new Array();
		reqParam.Add("REMOVE_BOOKMARK");
		reqParam.Add(bid.Join(","));
		UnityNet.reqDelBookmark(reqParam, new BookmarkCallback(delegate(HashObject result) 
		                        {
			if (infoArray != null)
			{
				int i = 0 ;
				for (i = 0; i < infoArray.length; ++i)
				{
	                foreach (object id in bid)
	                {
						// Any entry whose id equals one of bid is removed, and i-- rechecks the
						// slot that shifted down.
						if (RuntimeServices.EqualityOperator((infoArray[i] as BookmarkItemInfo).id, id))
	                    {
	  	                    infoArray.RemoveAt(i);
							i--;
							break;
	                    }
	                }
				}
			}
			if (okFunction != null)
				okFunction.Call(new object[0]);
		}), null);
	}

	public void moveCityTo(int tox, int toy)
	{
		// The coordinates are ignored; an empty list makes reqServerBookmarks load everything
		// again.
		infoArray = new Array() ;
	}
	// 玩家修改中文名，书签需要同时更新
	public void changeCityName()
	{
		infoArray = new Array() ;
	}

	/// <summary>
	/// Each instance holds just one delegate, set by its constructor; Call passes missing arguments
	/// as null.
	/// </summary>
	private class BookmarkCallback : ICallable
	{
		private System.Action restartFunc;
		private System.Action<HashObject> resultFunc;
		private System.Action<string, string> errorFunc;

		public BookmarkCallback(System.Action func)
		{
			restartFunc = func;
		}
		public BookmarkCallback(System.Action<HashObject> func)
		{
			resultFunc = func;
		}
		public BookmarkCallback(System.Action<string, string> func)
		{
			errorFunc = func;
		}

		public object Call(object[] args)
		{
			if (restartFunc != null)
				restartFunc();
			else if (resultFunc != null)
				resultFunc(args != null && args.Length > 0 ? args[0] as HashObject : null);
			else if (errorFunc != null)
				errorFunc(args != null && args.Length > 0 ? args[0] as string : null,
				          args != null && args.Length > 1 ? args[1] as string : null);
			return null;
		}
	}

	/// <summary>
	/// The Change methods set changed only when the value really differs, and setLocationsChanged
	/// sends only those entries.
	/// </summary>
	[System.Serializable()]
	public class BookmarkItemInfo
	{
		public bool selectedFlag    = false ;
		public bool permitDel       = false ;
		public int  id              = 0 ;
		public string name          = null ;
		public string x             = null ;
		public string y             = null ;
		public bool isFavorite      = false ;
		public bool isFriendly      = false ;
		public bool isHostile       = false ;
		public bool editing         = false ;
		public string tileId        = null ;
		public string attachInfo    = string.Empty ;
		public int race 			= 0 ;
		private bool changed        = false ;

        public virtual void ChangeFavorite(bool val)
        {
            if (isFavorite != val)
            {
                isFavorite = val;
                changed = true ;
            }
        }
        public virtual void ChangeHostile(bool val)
        {
            if (isHostile != val)
            {
                isHostile = val;
                changed = true ;
            }
        }
        public virtual void ChangeFriendly(bool val)
        {
            if (isFriendly != val)
            {
                isFriendly = val;
                changed = true ;
            }
        }
		public virtual void ChangeName(string val)
		{
			if (name != val)
			{
				name = val;
                changed = true ;
			}
		}
        public virtual bool IsChanged()         
        {
            return changed ;
        }
        /// <summary>
        /// This also clears editing, the same as setLocationsChanged does for every entry.
        /// </summary>
        public virtual void ResetChangeStatus() 
        {
            changed = false ;
            editing = false;
        }
	}
}
