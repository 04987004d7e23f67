// Stand-in for System.Data.OracleClient (Oracle's native client and an Oracle server cannot be
// had here), with only the members that BDOracle and ThreadGrouping call. All the work goes to
// the SQLite file named by the connection string's Data Source, through Mono.Data.Sqlite: the
// SQL and its :name parameters run there as they are.
using System.Collections.Generic;
using System.Data.Common;
using Mono.Data.Sqlite;

namespace System.Data.OracleClient
{
    public enum OracleType { Int16, Int32, VarChar, DateTime }

    public sealed class OracleConnection : IDisposable
    {
        internal readonly SqliteConnection Sqlite;

        public OracleConnection(string connectionString)
        {
            DbConnectionStringBuilder builder = new DbConnectionStringBuilder { ConnectionString = connectionString };
            // Only Data Source is kept. User ID, Password and any other key are ignored, while the
            // library's connection uses them to log in to the Oracle server.
            Sqlite = new SqliteConnection("Data Source=" + builder["Data Source"]);
        }

        public void Open() { Sqlite.Open(); }
        public void Close() { Sqlite.Close(); }
        public void Dispose() { Sqlite.Dispose(); }

        public OracleTransaction BeginTransaction(IsolationLevel isolationLevel)
        {
            return new OracleTransaction(Sqlite.BeginTransaction(isolationLevel));
        }
    }

    public sealed class OracleTransaction : IDisposable
    {
        internal readonly SqliteTransaction Sqlite;

        internal OracleTransaction(SqliteTransaction transaction) { Sqlite = transaction; }
        public void Commit() { Sqlite.Commit(); }
        public void Rollback() { Sqlite.Rollback(); }
        public void Dispose() { Sqlite.Dispose(); }
    }

    public sealed class OracleParameter
    {
        public string ParameterName { get; set; }
        public OracleType OracleType { get; set; }
        public object Value { get; set; }
    }

    public sealed class OracleParameterCollection
    {
        internal readonly List<OracleParameter> Items = new List<OracleParameter>();

        public OracleParameter Add(string parameterName, OracleType dataType)
        {
            OracleParameter parameter = new OracleParameter { ParameterName = parameterName, OracleType = dataType };
            Items.Add(parameter);
            return parameter;
        }

        public void Clear() { Items.Clear(); }
    }

    public sealed class OracleCommand : IDisposable
    {
        private readonly OracleParameterCollection parameters = new OracleParameterCollection();

        public string CommandText { get; set; }
        public CommandType CommandType { get; set; }
        public OracleConnection Connection { get; set; }
        public OracleTransaction Transaction { get; set; }
        public OracleParameterCollection Parameters { get { return parameters; } }

        public object ExecuteScalar()
        {
            using (SqliteCommand command = ToSqlite()) return command.ExecuteScalar();
        }

        public int ExecuteNonQuery()
        {
            using (SqliteCommand command = ToSqlite()) return command.ExecuteNonQuery();
        }

        public OracleDataReader ExecuteReader()
        {
            return new OracleDataReader(ToSqlite().ExecuteReader());
        }

        public void Dispose() { }

        // A parameter given an enum value binds its number.
        private SqliteCommand ToSqlite()
        {
            SqliteCommand command = new SqliteCommand(CommandText, Connection.Sqlite, Transaction == null ? null : Transaction.Sqlite);
            foreach (OracleParameter parameter in parameters.Items)
                command.Parameters.Add(new SqliteParameter(":" + parameter.ParameterName, parameter.Value is Enum ? Convert.ToInt32(parameter.Value) : parameter.Value));
            return command;
        }
    }

    public sealed class OracleDataReader : IDisposable
    {
        private readonly SqliteDataReader reader;

        internal OracleDataReader(SqliteDataReader reader) { this.reader = reader; }
        public bool HasRows { get { return reader.HasRows; } }
        public int FieldCount { get { return reader.FieldCount; } }
        public bool Read() { return reader.Read(); }
        public string GetString(int i) { return reader.GetString(i); }
        public int GetValues(object[] values) { return reader.GetValues(values); }
        public void Dispose() { reader.Dispose(); }
    }
}
