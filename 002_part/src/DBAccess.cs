/*
 * Wraps a single SQLite connection, held in _dbcon, that OpenDB creates and every helper shares,
 * so OpenDB must succeed before any query method is called. Most helpers create a command and let
 * PrepareCommand bind the SQL text, the optional transaction and the parameters. They then run it
 * and dispose the command. ExecuteNonQueryV instead reuses one command for a batch of rows,
 * refilling its parameters per row through a callback. CloseDB disposes the connection and clears
 * the field.
 */
using UnityEngine;
using System.Collections;
using System.Data;
using Mono.Data.Sqlite;
using UnityScript.Lang;

[System.Serializable]
public class DBAccess {
	/// <summary>
	/// A shared zero-length array is returned when no parameter names are given, so callers can
	/// loop over the result without a null check.
	/// </summary>
	[System.NonSerialized]
	private static SqliteParameter[] gm_emptySqliteParameter = new SqliteParameter[0]{};
	public virtual IDbConnection getDbCon () {
		return _dbcon;
	}
	
	/// <summary>
	/// The new connection is opened before the old one is disposed, so if opening throws, the
	/// exception propagates and _dbcon still holds the previous connection.
	/// </summary>
	public virtual void OpenDB (string p){
		string connectionString = "Data Source="+p;

		IDbConnection dbTmp = null;
		try
        {
        	dbTmp = new SqliteConnection (connectionString);
			dbTmp.Open (); 
        }
        catch (System.Exception)
        {
			dbTmp.Dispose();
        	throw;
        }

		if(_dbcon!=null)
			_dbcon.Dispose();

		_dbcon = dbTmp;
	}
	
	/// <summary>
	/// Runs the transaction-less overload and discards its affected-row count, returning 0 whatever
	/// the statement changed.
	/// </summary>
	public virtual int ExecuteNonQuery(string cmdText, SqliteParameter[] @params){
		ExecuteNonQuery(null, cmdText, @params);
		return 0;
	}
	public virtual int ExecuteNonQuery(IDbTransaction trans, string cmdText, SqliteParameter[] @params){
		IDbCommand cmd = this.getDbCon().CreateCommand();
		PrepareCommand(trans, cmd, cmdText, @params);
		int val = cmd.ExecuteNonQuery();
		cmd.Dispose();
		return val;
	}
	
	//Parameter version
	private IEnumerable __initParamNameArray( IDbCommand cmd, string[] paramsName )
	{	SqliteParameter[] result;
		// Adds one parameter per name to cmd, in name order, and returns those same objects, so
		// setting their Value later changes what the command sends; null names add nothing.
		if(paramsName ==null){
			result = gm_emptySqliteParameter ;
		}else{
		SqliteParameter[] @params = new SqliteParameter[paramsName.Length];
		for(int i =0 ;i != paramsName.Length ;++i){
			@params[i] = new SqliteParameter();
			@params[i].ParameterName = paramsName[i];
			cmd.Parameters.Add(@params[i]);
		}
		result = @params;
		}
		return result;
	}
	public virtual void ExecuteNonQueryV(IDbTransaction trans, string cmdText, IEnumerable dats, string[] paramsName, Boo.Lang.ICallable getData)
	{
		IDbCommand cmd = this.getDbCon().CreateCommand();
		try{
			cmd.Connection = this._dbcon;
			cmd.CommandText = cmdText;
			cmd.CommandType = CommandType.Text;
			cmd.Transaction = trans;

			IEnumerable @params = __initParamNameArray(cmd ,paramsName);
			
			foreach(object dat in dats){
				// The index restarts at 0 for each row, so it matches the parameter's position in
				// paramsName.
				int i =0;
				foreach(SqliteParameter sqlData in @params)
				{
					sqlData.Value = getData.Call(new object[]{dat, i, sqlData.ParameterName});
					i++;
				}
				
				cmd.ExecuteNonQuery();
			}
		}finally{		
			cmd.Dispose();
		}
	}
	
	public virtual IDataReader ExcuteReader(string cmdText, SqliteParameter[] @params)
	{	return ExcuteReader(null, cmdText, @params); }
	
	/// <summary>
	/// The caller owns the returned reader and must close it.
	/// </summary>
	public virtual IDataReader ExcuteReader(IDbTransaction trans, string cmdText, SqliteParameter[] @params)
	{
		IDbCommand cmd = null;
		try{
			cmd = this.getDbCon().CreateCommand();
			PrepareCommand(trans, cmd, cmdText, @params);
			IDataReader result = cmd.ExecuteReader();
			return result;
		}finally{
			if(cmd!=null)
				cmd.Dispose();
		}
	}
	
	public virtual int ExecuteScalar(string cmdText, SqliteParameter[] @params)
	{ 	int val = ExecuteScalar(null, cmdText, @params);
		// Returns the scalar value from the transaction overload.
		return val; 
	}
	public virtual int ExecuteScalar(IDbTransaction trans, string cmdText, SqliteParameter[] @params)
	{
		IDbCommand cmd = null;
		try{
			cmd = this.getDbCon().CreateCommand();
			PrepareCommand(trans, cmd, cmdText, @params);
		
			object val = cmd.ExecuteScalar();
			// Convert.ToInt32 turns a null result (no row) into 0, throws for DBNull, and throws
			// OverflowException for a value outside the int range.
			return System.Convert.ToInt32(val);
		}finally{
			if(cmd != null)
				cmd.Dispose();
		}
	}
	
	private void PrepareCommand( IDbCommand cmd, string cmdText, SqliteParameter[] @params)
	{	PrepareCommand(null, cmd, cmdText, @params); }
	private void PrepareCommand( IDbTransaction trans, IDbCommand cmd, string cmdText, SqliteParameter[] @params)
	{
		// Reopening here lets every helper that goes through PrepareCommand keep working after the
		// connection was closed but not disposed.
		if(this._dbcon.State != ConnectionState.Open)
        	this._dbcon.Open();
		cmd.Connection = this._dbcon;
		cmd.CommandText = cmdText;
		cmd.CommandType = CommandType.Text;
		cmd.Transaction = trans;

		if(@params != null)
		{
			for (int j = 0; j < @params.Length; ++j)
			{
				cmd.Parameters.Add(@params[j]);
			}
		}
	}
	public virtual void CreateTable(string name, Array col, Array colType, bool isPrimary)
	{	CreateTable(null, name, col, colType, isPrimary); }
	
	/// <summary>
	/// col and colType must have the same length and at least one entry, since col[0] is read
	/// unconditionally; PRIMARY KEY is added only to the first column.
	/// </summary>
	public virtual void CreateTable(IDbTransaction trans, string name, Array col, Array colType, bool isPrimary)
	{
		bool useTrans = true;
		
		// For example, name "t", col ["id", "name"], colType ["INTEGER", "TEXT"] and isPrimary
		// true give "CREATE TABLE t(id INTEGER PRIMARY KEY, name TEXT)".
		string sqlQuery = "CREATE TABLE " + name + "(" + col[0] + " " + colType[0];
		
		if(isPrimary == useTrans)
			sqlQuery += " PRIMARY KEY";

		int i;
		for(i = 1; i < col.length; ++i)
			sqlQuery += ", "+ col[i] + " "+ colType[i];
		sqlQuery += ")";
		IDbCommand cmd = this.getDbCon().CreateCommand();
		PrepareCommand(trans, cmd, sqlQuery, null);
		cmd.ExecuteNonQuery();
		cmd.Dispose();
	}
	
	public virtual void CloseDB()
	{
		if(this._dbcon!=null)
		{
			this._dbcon.Dispose();
	        this._dbcon = null;	
		}
		// A second call finds _dbcon null and only runs the collection.
		System.GC.Collect ();
	}
		
	//Data members
	private IDbConnection _dbcon;
}
