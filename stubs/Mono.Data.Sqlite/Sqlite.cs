// Stand-in for Mono.Data.Sqlite: thin classes under its names that hand on to Microsoft.Data.Sqlite,
// so the SQL runs on a real database file. Mono's connection strings ("URI=file:...",
// "Data Source=...") are turned into Microsoft.Data.Sqlite's, and its errors into SqliteException.
using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using Ms = Microsoft.Data.Sqlite;

namespace Mono.Data.Sqlite {
    public class SqliteConnection : Ms.SqliteConnection {
        public SqliteConnection() { }
        public SqliteConnection(string connectionString) { ConnectionString = connectionString; }

        public override string ConnectionString {
            get => base.ConnectionString;
            set => base.ConnectionString = Translate(value);
        }

        // "URI=file:path" names the file; keys Microsoft.Data.Sqlite does not know (Version, ...)
        // are dropped; pooling is off unless asked for, so a closed connection lets the file go.
        static string Translate(string mono) {
            var result = new Ms.SqliteConnectionStringBuilder { Pooling = false };
            foreach (string part in (mono ?? "").Split(';', StringSplitOptions.RemoveEmptyEntries)) {
                int eq = part.IndexOf('=');
                if (eq < 0) continue;
                string key = part.Substring(0, eq).Trim(), value = part.Substring(eq + 1).Trim();
                if (key.Equals("uri", StringComparison.OrdinalIgnoreCase) || key.Equals("data source", StringComparison.OrdinalIgnoreCase)) {
                    result.DataSource = value.StartsWith("file://") ? value.Substring(7) : value.StartsWith("file:") ? value.Substring(5) : value;
                } else if (result.ContainsKey(key)) {
                    result[key] = value;
                }
            }
            return result.ToString();
        }

        public override void Open() {
            try { base.Open(); } catch (Ms.SqliteException e) { throw SqliteException.From(e); }
        }

        public override Ms.SqliteCommand CreateCommand() {
            return new SqliteCommand { Connection = this, CommandTimeout = DefaultTimeout };
        }

        // Commands given no transaction run in the connection's open one, as Mono's did.
        internal Ms.SqliteTransaction Pending => pending?.Connection == this ? pending : null;
        Ms.SqliteTransaction pending;

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) {
            try { return pending = (Ms.SqliteTransaction)base.BeginDbTransaction(isolationLevel); } catch (Ms.SqliteException e) { throw SqliteException.From(e); }
        }
    }

    public class SqliteCommand : Ms.SqliteCommand {
        public SqliteCommand() { }
        public SqliteCommand(string commandText, SqliteConnection connection) : base(commandText, connection) { }

        T Run<T>(Func<T> f) {
            if (Transaction == null && Connection is SqliteConnection c) Transaction = c.Pending;
            try { return f(); } catch (Ms.SqliteException e) { throw SqliteException.From(e); }
        }

        public override int ExecuteNonQuery() => Run(base.ExecuteNonQuery);
        public override object ExecuteScalar() => Run(base.ExecuteScalar);
        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) => Run(() => new SqliteDataReader(base.ExecuteReader(behavior)));
    }

    public class SqliteParameter : Ms.SqliteParameter {
        public SqliteParameter() { }
        public SqliteParameter(string name, object value) : base(name, value) { }
    }

    // Wraps Microsoft.Data.Sqlite's reader so that errors met while stepping are SqliteException too.
    public class SqliteDataReader : DbDataReader {
        readonly Ms.SqliteDataReader r;
        internal SqliteDataReader(Ms.SqliteDataReader reader) { r = reader; }

        static T Run<T>(Func<T> f) {
            try { return f(); } catch (Ms.SqliteException e) { throw SqliteException.From(e); }
        }

        public override bool Read() => Run(r.Read);
        public override bool NextResult() => Run(r.NextResult);
        public override void Close() => r.Close();
        protected override void Dispose(bool disposing) { if (disposing) r.Dispose(); base.Dispose(disposing); }
        public override int Depth => r.Depth;
        public override int FieldCount => r.FieldCount;
        public override bool HasRows => r.HasRows;
        public override bool IsClosed => r.IsClosed;
        public override int RecordsAffected => r.RecordsAffected;
        public override object this[int ordinal] => r[ordinal];
        public override object this[string name] => r[name];
        public override bool GetBoolean(int i) => r.GetBoolean(i);
        public override byte GetByte(int i) => r.GetByte(i);
        public override long GetBytes(int i, long offset, byte[] buffer, int at, int length) => r.GetBytes(i, offset, buffer, at, length);
        public override char GetChar(int i) => r.GetChar(i);
        public override long GetChars(int i, long offset, char[] buffer, int at, int length) => r.GetChars(i, offset, buffer, at, length);
        public override string GetDataTypeName(int i) => r.GetDataTypeName(i);
        public override DateTime GetDateTime(int i) => r.GetDateTime(i);
        public override decimal GetDecimal(int i) => r.GetDecimal(i);
        public override double GetDouble(int i) => r.GetDouble(i);
        public override Type GetFieldType(int i) => r.GetFieldType(i);
        public override float GetFloat(int i) => r.GetFloat(i);
        public override Guid GetGuid(int i) => r.GetGuid(i);
        public override short GetInt16(int i) => r.GetInt16(i);
        public override int GetInt32(int i) => r.GetInt32(i);
        public override long GetInt64(int i) => r.GetInt64(i);
        public override string GetName(int i) => r.GetName(i);
        public override int GetOrdinal(string name) => r.GetOrdinal(name);
        public override string GetString(int i) => r.GetString(i);
        public override object GetValue(int i) => r.GetValue(i);
        public override int GetValues(object[] values) => r.GetValues(values);
        public override bool IsDBNull(int i) => r.IsDBNull(i);
        public override IEnumerator GetEnumerator() => new DbEnumerator(this);
    }

    // Error of the database; a damaged file's Message starts with the text that the callers test.
    public class SqliteException : DbException {
        public SqliteException(int errorCode, string message) : base(message, errorCode) { }

        internal static SqliteException From(Ms.SqliteException e) {
            int code = e.SqliteErrorCode;
            return new SqliteException(code, (code & 0xff) == 11 ? "The database disk image is malformed\r\n" + e.Message : e.Message);
        }
    }
}
