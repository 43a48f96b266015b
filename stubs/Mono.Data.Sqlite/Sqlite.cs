// Stand-in for Mono.Data.Sqlite: thin classes under its names that hand on to Microsoft.Data.Sqlite,
// so the SQL runs on a real database file. Its errors become SqliteException.
using System;
using System.Data;
using System.Data.Common;
using Ms = Microsoft.Data.Sqlite;

namespace Mono.Data.Sqlite {
    public class SqliteConnection : Ms.SqliteConnection {
        // Pooling is off, so a closed connection lets the file go.
        public SqliteConnection(string connectionString)
            : base(new Ms.SqliteConnectionStringBuilder(connectionString) { Pooling = false }.ToString()) { }

        public override void Open() {
            try { base.Open(); } catch (Ms.SqliteException e) { throw SqliteException.From(e); }
        }

        // Like the base: a new command joins the connection's open transaction (its Commit runs one).
        public override Ms.SqliteCommand CreateCommand() {
            return new SqliteCommand { Connection = this, CommandTimeout = DefaultTimeout, Transaction = Transaction };
        }
    }

    public class SqliteCommand : Ms.SqliteCommand {
        static T Run<T>(Func<T> f) {
            try { return f(); } catch (Ms.SqliteException e) { throw SqliteException.From(e); }
        }

        public override int ExecuteNonQuery() => Run(base.ExecuteNonQuery);
        public override object ExecuteScalar() => Run(base.ExecuteScalar);
        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) => reader = Run(() => base.ExecuteReader(behavior));

        // As in Mono.Data.Sqlite, disposing the command while its reader is open leaves the
        // command to the reader: the caller goes on reading, and the statement ends with it.
        DbDataReader reader;
        protected override void Dispose(bool disposing) {
            if (disposing && reader != null && !reader.IsClosed) return;
            base.Dispose(disposing);
        }
    }

    public class SqliteParameter : Ms.SqliteParameter { }

    // Error of the database; a damaged file's Message starts with the text that the callers test.
    public class SqliteException : DbException {
        public SqliteException(int errorCode, string message) : base(message, errorCode) { }

        internal static SqliteException From(Ms.SqliteException e) {
            int code = e.SqliteErrorCode;
            return new SqliteException(code, (code & 0xff) == 11 ? "The database disk image is malformed\r\n" + e.Message : e.Message);
        }
    }
}
