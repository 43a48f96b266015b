/*
 * Keeps a single shared cache of the player's blocked and ignored users, loaded from the server
 * and updated after each block, unblock, ignore or unignore request succeeds. Each list is an
 * Array of Hashtables holding "uid" and "name", and the ignore side also keeps a Hashtable keyed
 * by uid string for fast lookup. The isGet flags record whether a list has been loaded; until
 * then, the request callbacks skip local edits and the getters fetch from the server. Server
 * replies arrive through CallableHandler, which wraps an Action<HashObject> as an ICallable.
 */
using System;
using System.Collections;
using Boo.Lang;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;
using Array = UnityScript.Lang.Array;

[Serializable]
public class UserSetting
{
	/// <summary>
	/// Fills the ignore cache from a payload's "ignoreList" entries, each read for "ignoreUserId"
	/// and "displayName"; a null "ignoreList" marks the list as not loaded. Entries are appended
	/// without clearing first, so a second call adds list rows again, while the hash still holds
	/// one key per uid.
	/// </summary>
	public virtual void initIgnoredUsers( HashObject para )
	{
		HashObject _para = null;
		Hashtable _tmp = null;
		HashObject ele = null;
		if ( RuntimeServices.EqualityOperator(para["ignoreList"], null) )
		{
			isGetIgnoreUserList = false;
		}
		else
		{
			ele = ( HashObject )para["ignoreList"];
			foreach ( System.Collections.DictionaryEntry iter in RuntimeServices.GetEnumerable(ele.Table) )
			{
				_para = ( HashObject )RuntimeServices.Coerce(iter.Value, typeof(HashObject));
				// Uids are keyed as strings, so user 42 is stored under "42"; isIgnoredUser builds
				// its key the same way.
				ignoreUserHash[_para["ignoreUserId"].Value + string.Empty] = 1;
				_tmp = new Hashtable
				{
					{"uid",		fortress.Global.INT32(_para["ignoreUserId"])},
					{"name",	_para["displayName"].Value}
				};
				ignoreUserList.Push(_tmp);
			}
			isGetIgnoreUserList = true;
		}
	}
	
	public virtual bool isIgnoredUser( int uid )
	{
		return ignoreUserHash.ContainsKey(uid + string.Empty);
	}
	
	/// <summary>
	/// Created on first use; the registered restart callback sets the instance to null, so the next
	/// call after a restart builds a fresh, unloaded cache.
	/// </summary>
	public static UserSetting getInstance()
	{
		if ( RuntimeServices.EqualityOperator(instance, null) )
		{
			instance = new UserSetting();
			GameMain.instance().resgisterRestartFunc(new CallableHandler(delegate(HashObject unused) { instance = null; }));
		}
		return instance;
	}
	
	/// <summary>
	/// When already loaded, the cached list is returned synchronously. Otherwise the callback runs
	/// only after an "ok" reply; a failed reply leaves the flag false and never calls resultFunc.
	/// </summary>
	public virtual void getIgnoreUserList( ICallable resultFunc )
	{
		if ( isGetIgnoreUserList )
		{
			resultFunc.Call(new object[] { ignoreUserList });
			return;
		}
		ICallable aa = new CallableHandler(delegate(HashObject result) {
			if( RuntimeServices.ToBool(result["ok"].Value) )
			{
				isGetIgnoreUserList = true;
				if ( result["list"] != null )
				{
					// The list is rebuilt from the reply, without the tvuid() id, and each
					// remaining uid is added to the hash.
					ignoreUserList = createArray(false, result["list"]);
					Hashtable userData = null;
					for ( int i = 0; i < ignoreUserList.length; i++ )
					{
						userData = ignoreUserList[i] as Hashtable;
						ignoreUserHash[userData["uid"] + string.Empty] = 1;
					}
				}
				else
				{
					ignoreUserList = new Array();
					ignoreUserHash = new Hashtable();
				}
				
				if ( resultFunc != null )
				{
					resultFunc.Call(new object[] { ignoreUserList });
				}
			}
		});
		UnityNet.reqIgnoreUserList( aa, null );
	}
	
	public virtual void getBlockUserList( ICallable resultFunc )
	{
		if ( isGetBlockUserList )
		{
			if ( resultFunc != null )
			resultFunc.Call(new object[] { blockUserList });
			return;
		}
		ICallable aa = new CallableHandler(delegate(HashObject result) {
			if( RuntimeServices.ToBool(result["ok"].Value) )
			{
				isGetBlockUserList = true;
				if ( result["list"] != null )
				blockUserList = createArray(true, result["list"]);
				else
				blockUserList = new Array();
				
				if ( resultFunc != null )
				{
					resultFunc.Call(new object[] { blockUserList });
				}
			}
		});
		UnityNet.reqBlockUserList( aa, null );
	}
	
	/// <summary>
	/// Reads entries under keys made from fortress.Global.ap plus 0, 1, 2…, one per key in _data,
	/// so with three keys it reads indexes 0 to 2. Any entry whose id equals tvuid() is left out.
	/// </summary>
	private Array createArray( bool isBlock, HashObject _data )
	{
		Array list = new Array();
		if ( RuntimeServices.EqualityOperator(_data, null) )
		return list;
		
		string idKey = null;
		int tvuid = ((fortress.Data)Datas.instance()).tvuid();
		if ( isBlock )
		idKey = "blockedUserId";
		else
		idKey = "ignoredUserId";
		
		HashObject ele = null;
		Hashtable userData = null;
		int id = 0;
		int keyCount = (_Global.GetObjectKeys(_data) as Array).length;
		for ( int i = 0; i < keyCount; i++ )
		{
			ele = _data[fortress.Global.ap + i];
			id = fortress.Global.INT32(ele[idKey]);
			if ( id != tvuid )
			{
				userData = new Hashtable();
				userData.Add("uid",id);
				userData.Add("name",ele["displayName"].Value);
				list.Push(userData);
			}
		}
		return list;
	}
	
	/// <summary>
	/// Sends a one-element id list; the cached block list is edited only if it was loaded,
	/// otherwise the next getBlockUserList fetches fresh data.
	/// </summary>
	public virtual void removeBlockUser( int userId, ICallable resultFunc )
	{
		int _userId_ = userId;
		ICallable _resultFunc_ = resultFunc;
		Array list = new Array();
		list.Add(_userId_);
		ICallable aa = new CallableHandler(delegate(HashObject result) {
			if( RuntimeServices.ToBool(result["ok"].Value) )
			{
				if ( isGetBlockUserList )
				deleteByUserId(true, _userId_);
				if ( null != _resultFunc_ )
				{
					_resultFunc_.Call(new object[] { result });
				}
			}
		});
		UnityNet.reqUnblockUser( list, aa, null );
	}
	
	private void deleteByUserId( bool isBlock, int id )
	{
		Array dataList = null;
		Hashtable userData = null;
		if ( isBlock )
		{
			dataList = blockUserList;
		}
		else
		{
			dataList = ignoreUserList;
		}
		for ( int i = 0; i < dataList.length; i++ )
		{
			userData = dataList[i] as Hashtable;
			// The Boo equality operator compares the boxed "uid" value with id by value; only the
			// first match is removed.
			if ( Boo.Lang.Runtime.RuntimeServices.EqualityOperator(userData["uid"], id) )
			{
				dataList.Splice(i, 1, new object[0]);
				break;
			}
		}
	}
	
	/// <summary>
	/// The server request identifies the block by messageId with the "blockUser" and "inbox"
	/// arguments; userId and userName only feed the local cache, where the new entry goes to the
	/// front. failFunc is passed on to the request.
	/// </summary>
	public virtual void BlockUser( string messageId, int userId, string userName, ICallable successFunc, ICallable failFunc )
	{
		int _userId_ = userId;
		string _userName_ = userName;
		ICallable _successFunc_ = successFunc;
		Array args = new Array();
		args.Add("blockUser");
		args.Add(messageId + string.Empty);
		args.Add("inbox");
		ICallable aa = new CallableHandler(delegate(HashObject result) {
			if( RuntimeServices.ToBool(result["ok"].Value) )
			{
				if ( isGetBlockUserList )
				{
					Hashtable userData = new Hashtable
					{
						{"uid", _userId_},
						{"name", _userName_}
					};
					blockUserList.Unshift(userData);
				}
				
				if ( null != _successFunc_ )
				{
					_successFunc_.Call(new object[] { result });
				}
			}
		});
		UnityNet.reqAction( args, aa, failFunc );
	}
	
	public virtual void removeIgnoreUser( int userId, ICallable resultFunc )
	{
		int _userId_ = userId;
		ICallable _resultFunc_ = resultFunc;
		Array _userIdsJson_ = new Array();
		_userIdsJson_.Add(_userId_);
		// The same request as IgnoreUser, with a trailing 0 instead of 1.
		_userIdsJson_.Add(0);
		ICallable aa = new CallableHandler(delegate(HashObject result) {
			if( RuntimeServices.ToBool(result["ok"].Value) )
			{
				// Checking the hash first skips the list scan when the uid was never cached.
				if ( isGetIgnoreUserList && ignoreUserHash.ContainsKey(_userId_ + string.Empty) )
				{
					deleteByUserId(false, _userId_);
					ignoreUserHash.Remove(_userId_ + string.Empty);
				}
				
				if ( null != _resultFunc_ )
				{
					_resultFunc_.Call(new object[] { result });
				}
			}
		});
		UnityNet.reqIgnoreUser( _userIdsJson_, aa, null );
	}

	public virtual void IgnoreUser( int userId, string userName, ICallable resultFunc )
	{
		int _userId_ = userId;
		string _userName_ = userName;
		ICallable _resultFunc_ = resultFunc;
		Array _userIdsJson_ = new Array();
		_userIdsJson_.Add(_userId_);
		_userIdsJson_.Add(1);
		ICallable aa = new CallableHandler(delegate(HashObject result) {
			if( RuntimeServices.ToBool(result["ok"].Value) )
			{
				if ( isGetIgnoreUserList )
				{
					// The hash guard stops a repeated ignore from adding a second row for the same
					// uid.
					if ( !ignoreUserHash.ContainsKey(_userId_ + string.Empty) )
					{
						Hashtable userData = new Hashtable
						{
							{"uid", _userId_},
							{"name", _userName_}
						};
						ignoreUserList.Unshift(userData);
						ignoreUserHash[_userId_ + string.Empty] = 1;
					}
				}
				
				if ( null != _resultFunc_ )
				{
					_resultFunc_.Call(new object[] { result });
				}
			}
		});
		UnityNet.reqIgnoreUser( _userIdsJson_, aa, null );
	}
	
	/// <summary>
	/// Passes the first call argument as a HashObject, or null when there are no arguments or the
	/// first is another type, and always returns null.
	/// </summary>
	private sealed class CallableHandler : ICallable
	{
		private readonly Action<HashObject> handler;
		
		public CallableHandler( Action<HashObject> handler )
		{
			this.handler = handler;
		}
		
		public object Call( object[] args )
		{
			handler(args != null && args.Length > 0 ? args[0] as HashObject : null);
			return null;
		}
	}
	
	[NonSerialized]
	private static UserSetting instance;
	
	public Array blockUserList;
	
	public Hashtable blockUserHash;
	
	public Array ignoreUserList;
	
	/// <summary>
	/// Maps each ignored uid, as a string, to 1.
	/// </summary>
	public Hashtable ignoreUserHash;
	
	/// <summary>
	/// False until a server load succeeds; the callbacks change the cached lists only while it is
	/// true.
	/// </summary>
	private bool isGetBlockUserList;
	
	private bool isGetIgnoreUserList;
	
	public UserSetting() : base()
	{
		blockUserList = new UnityScript.Lang.Array();
		ignoreUserList = new UnityScript.Lang.Array();
		blockUserHash = new Hashtable();
		ignoreUserHash = new Hashtable();
		isGetBlockUserList = false;
		isGetIgnoreUserList = false;
	}
}
