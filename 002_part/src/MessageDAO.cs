using System;
using System.Collections;
using System.Data;
using System.IO;
using Boo.Lang;
using Mono.Data.Sqlite;
using UnityEngine;

/// <summary>
/// The player's mail and march reports kept on the device, in one SQLite file per world and
/// player under the persistent data folder, so the server only sends what is newer than the
/// newest stored id. One table per box, named as MessageCacheType: inbox (player mail), sysbox
/// (system mail), outbox (sent mail) and report. A row keeps the id, the read flag (1 read), the
/// time and the item as the server sent it, as JSON text; a read gives that item back with the id
/// and messageRead as text and, for mail, isSys as 0 or 1. The table maxid keeps the newest id
/// stored in each box, so mail that the player deletes is not downloaded again.
/// </summary>
[Serializable]
public class MessageDAO
{
	[NonSerialized]
	private static MessageDAO g_instance = null;

	private DBAccess db;
	private string dbPath;

	public static MessageDAO getInstance()
	{
		if(g_instance == null)
		{
			// The instance stands before the first read of the file, so that when the file is
			// damaged the caller can still reach DestroyDB through getInstance.
			g_instance = new MessageDAO();
			g_instance.priv_createTables();
		}
		return g_instance;
	}

	/// <summary>
	/// Called when sign-in has set the player and the world: a store left open for an earlier
	/// player is closed, and the next getInstance opens the one of this player.
	/// </summary>
	public static void SetMessageReady()
	{
		if(g_instance != null)
			g_instance.db.CloseDB();
		g_instance = null;
	}

	public MessageDAO()
	{
		dbPath = Application.persistentDataPath + "/message_" + Datas.instance().worldid() + "_" + Datas.instance().tvuid() + ".db";
		db = new DBAccess();
		db.OpenDB(dbPath);
	}

	private void priv_createTables()
	{
		priv_createTable("inbox", new UnityScript.Lang.Array("messageId", "messageRead", "unixTime", "content"), new UnityScript.Lang.Array("INTEGER", "INTEGER", "INTEGER", "TEXT"));
		priv_createTable("sysbox", new UnityScript.Lang.Array("messageId", "messageRead", "unixTime", "content"), new UnityScript.Lang.Array("INTEGER", "INTEGER", "INTEGER", "TEXT"));
		priv_createTable("outbox", new UnityScript.Lang.Array("messageId", "messageRead", "unixTime", "content"), new UnityScript.Lang.Array("INTEGER", "INTEGER", "INTEGER", "TEXT"));
		priv_createTable("report", new UnityScript.Lang.Array("marchReportId", "messageRead", "reportUnixTime", "content"), new UnityScript.Lang.Array("INTEGER", "INTEGER", "INTEGER", "TEXT"));
		priv_createTable("maxid", new UnityScript.Lang.Array("box", "maxId"), new UnityScript.Lang.Array("TEXT", "INTEGER"));
	}

	private void priv_createTable(string name, UnityScript.Lang.Array col, UnityScript.Lang.Array colType)
	{
		if(db.ExecuteScalar(null, "SELECT COUNT(*) FROM sqlite_master WHERE type = 'table' AND name = @name", priv_params("@name", name)) == 0)
			db.CreateTable(name, col, colType, true);
	}

	/// <summary>
	/// Closes the store and deletes its file, as when the file is damaged; the next getInstance
	/// starts an empty one.
	/// </summary>
	public virtual void DestroyDB()
	{
		db.CloseDB();
		File.Delete(dbPath);
		if(g_instance == this)
			g_instance = null;
	}

	public virtual MessageStatistics MessageStatistics
	{
		get
		{
			return new MessageStatistics(
				priv_count("inbox") + priv_count("sysbox"), priv_count("outbox"), priv_count("report"),
				priv_maxId("inbox"), priv_maxId("sysbox"), priv_maxId("outbox"), priv_maxId("report"));
		}
	}

	private int priv_count(string box)
	{
		return db.ExecuteScalar(null, "SELECT COUNT(*) FROM " + box, null);
	}

	private int priv_maxId(string box)
	{
		return db.ExecuteScalar(null, "SELECT IFNULL(MAX(maxId), 0) FROM maxid WHERE box = @box", priv_params("@box", box));
	}

	// Downloaded mail of the inbox (isSys false) or of the system box; received mail starts unread
	// unless the item says otherwise.
	public virtual void InsertInboxMessage(UnityScript.Lang.Array msgs, bool isSys)
	{
		priv_insert(isSys ? "sysbox" : "inbox", "messageId", "unixTime", msgs, 0);
	}

	// Sent mail is the player's own, so it is stored as read.
	public virtual void InsertOutBoxMessage(UnityScript.Lang.Array msgs)
	{
		priv_insert("outbox", "messageId", "unixTime", msgs, 1);
	}

	public virtual void InsertReportMessage(UnityScript.Lang.Array reports)
	{
		priv_insert("report", "marchReportId", "reportUnixTime", reports, 0);
	}

	/// <summary>
	/// Stores the items in one transaction; an id already stored keeps its row (and its read
	/// flag). The newest id of the box goes up to the newest one among the items.
	/// </summary>
	private void priv_insert(string box, string idKey, string timeKey, UnityScript.Lang.Array items, int defaultRead)
	{
		int maxId = 0;
		foreach(HashObject item in items)
			maxId = Math.Max(maxId, Convert.ToInt32(item[idKey].Value));

		using(IDbTransaction trans = db.getDbCon().BeginTransaction())
		{
			db.ExecuteNonQueryV(trans,
				"INSERT OR IGNORE INTO " + box + "(" + idKey + ", messageRead, " + timeKey + ", content) VALUES(@id, @read, @time, @content)",
				items, new string[]{"@id", "@read", "@time", "@content"},
				new CallableFunc(args => {
					HashObject item = (HashObject)args[0];
					switch((int)args[1])
					{
					case 0:
						return Convert.ToInt32(item[idKey].Value);
					case 1:
						return item["messageRead"] != null ? Convert.ToInt32(item["messageRead"].Value) : defaultRead;
					case 2:
						return Convert.ToInt64(item[timeKey].Value);
					default:
						return item.ToString();
					}
				}));
			db.ExecuteNonQuery(trans,
				"INSERT OR REPLACE INTO maxid(box, maxId) VALUES(@box, MAX(@maxId, IFNULL((SELECT maxId FROM maxid WHERE box = @box), 0)))",
				new SqliteParameter[]{priv_param("@box", box), priv_param("@maxId", maxId)});
			trans.Commit();
		}
	}

	/// <summary>
	/// One page of the inbox, player and system mail together, newest first. Pages count from 1.
	/// The items are keyed by their place in the page, as a list.
	/// </summary>
	public virtual Hashtable SelectInboxMessages(int pageNo, int pageSize)
	{
		return priv_select(
			"SELECT messageId, messageRead, content, 0 AS isSys, unixTime FROM inbox " +
			"UNION ALL SELECT messageId, messageRead, content, 1 AS isSys, unixTime FROM sysbox " +
			"ORDER BY unixTime DESC, messageId DESC LIMIT @limit OFFSET @offset",
			"messageId", pageNo, pageSize);
	}

	public virtual Hashtable SelectOutBoxMessages(int pageNo, int pageSize)
	{
		return priv_select(
			"SELECT messageId, messageRead, content, 0 AS isSys FROM outbox " +
			"ORDER BY unixTime DESC, messageId DESC LIMIT @limit OFFSET @offset",
			"messageId", pageNo, pageSize);
	}

	// Reports newest id first, the order in which the report list shows them.
	public virtual Hashtable SelectReports(int pageNo, int pageSize)
	{
		return priv_select(
			"SELECT marchReportId, messageRead, content FROM report " +
			"ORDER BY marchReportId DESC LIMIT @limit OFFSET @offset",
			"marchReportId", pageNo, pageSize);
	}

	private Hashtable priv_select(string sql, string idKey, int pageNo, int pageSize)
	{
		Hashtable result = new Hashtable();
		using(IDataReader reader = db.ExcuteReader(sql, new SqliteParameter[]{priv_param("@limit", pageSize), priv_param("@offset", (pageNo - 1) * pageSize)}))
		{
			int i = 0;
			while(reader.Read())
			{
				HashObject item = JSONParse.defaultInst().Parse(reader.GetString(2));
				item[idKey] = new HashObject(reader.GetInt64(0).ToString());
				item["messageRead"] = new HashObject(reader.GetInt64(1).ToString());
				// Mail rows have isSys as a fourth column; report rows have three.
				if(reader.FieldCount > 3)
					item["isSys"] = new HashObject((int)reader.GetInt64(3));
				result[fortress.Global.ap + i++] = item;
			}
		}
		return result;
	}

	public virtual void SetMessageReaded(int messageId, bool isSys)
	{
		db.ExecuteNonQuery("UPDATE " + (isSys ? "sysbox" : "inbox") + " SET messageRead = 1 WHERE messageId = @id", priv_params("@id", messageId));
	}

	public virtual void SetMessagesReaded(UnityScript.Lang.Array sysIds, UnityScript.Lang.Array inboxIds)
	{
		if(sysIds != null)
			priv_forIds("UPDATE sysbox SET messageRead = 1 WHERE messageId = @id", sysIds);
		if(inboxIds != null)
			priv_forIds("UPDATE inbox SET messageRead = 1 WHERE messageId = @id", inboxIds);
	}

	public virtual void SetReportRead(int rid)
	{
		db.ExecuteNonQuery("UPDATE report SET messageRead = 1 WHERE marchReportId = @id", priv_params("@id", rid));
	}

	public virtual void SetReportsRead(UnityScript.Lang.Array reportIds)
	{
		priv_forIds("UPDATE report SET messageRead = 1 WHERE marchReportId = @id", reportIds);
	}

	// Both player and system mail, as the inbox list shows both.
	public virtual void DeleteAllInbox()
	{
		db.ExecuteNonQuery("DELETE FROM inbox", null);
		db.ExecuteNonQuery("DELETE FROM sysbox", null);
	}

	public virtual void DeleteAllOutbox()
	{
		db.ExecuteNonQuery("DELETE FROM outbox", null);
	}

	public virtual void DeleteAllReports()
	{
		db.ExecuteNonQuery("DELETE FROM report", null);
	}

	public virtual void DeleteInbox(int messageId, bool isSys)
	{
		db.ExecuteNonQuery("DELETE FROM " + (isSys ? "sysbox" : "inbox") + " WHERE messageId = @id", priv_params("@id", messageId));
	}

	public virtual void DeleteOutbox(int messageId)
	{
		db.ExecuteNonQuery("DELETE FROM outbox WHERE messageId = @id", priv_params("@id", messageId));
	}

	public virtual void DeleteReport(int rid)
	{
		db.ExecuteNonQuery("DELETE FROM report WHERE marchReportId = @id", priv_params("@id", rid));
	}

	public virtual void DeleteInboxs(UnityScript.Lang.Array inboxIds, UnityScript.Lang.Array sysIds)
	{
		if(inboxIds != null)
			priv_forIds("DELETE FROM inbox WHERE messageId = @id", inboxIds);
		if(sysIds != null)
			priv_forIds("DELETE FROM sysbox WHERE messageId = @id", sysIds);
	}

	public virtual void DeleteOutboxs(UnityScript.Lang.Array ids)
	{
		priv_forIds("DELETE FROM outbox WHERE messageId = @id", ids);
	}

	public virtual void DeleteReports(UnityScript.Lang.Array reportIds)
	{
		priv_forIds("DELETE FROM report WHERE marchReportId = @id", reportIds);
	}

	// Runs sql once for each id (a number or its text), in one transaction.
	private void priv_forIds(string sql, UnityScript.Lang.Array ids)
	{
		using(IDbTransaction trans = db.getDbCon().BeginTransaction())
		{
			db.ExecuteNonQueryV(trans, sql, ids, new string[]{"@id"}, new CallableFunc(args => Convert.ToInt32(args[0])));
			trans.Commit();
		}
	}

	private static SqliteParameter priv_param(string name, object value)
	{
		SqliteParameter param = new SqliteParameter();
		param.ParameterName = name;
		param.Value = value;
		return param;
	}

	private static SqliteParameter[] priv_params(string name, object value)
	{
		return new SqliteParameter[]{priv_param(name, value)};
	}

	private class CallableFunc : ICallable
	{
		private Func<object[], object> body;

		public CallableFunc(Func<object[], object> body)
		{
			this.body = body;
		}

		public object Call(object[] args)
		{
			return body(args);
		}
	}
}
