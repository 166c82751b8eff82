// Stand-in for Microsoft SQL Server Compact (System.Data.SqlServerCe): the called members, handed on to SQLite through Mono.Data.Sqlite; a database file that doesn't exist yet is created from the script "<file>.sql" beside it.
using System;
using System.Data;
using System.IO;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public enum ResultSetOptions
    {
        None = 0,
        Updatable = 1,
        Scrollable = 2,
        Sensitive = 4,
        Insensitive = 8
    }

    public sealed class SqlCeConnection : IDisposable
    {
        internal readonly SqliteConnection Inner;
        private readonly string file;

        public SqlCeConnection(string connectionString)
        {
            SqliteConnectionStringBuilder builder = new SqliteConnectionStringBuilder(connectionString);
            file = builder.DataSource.Replace('\\', Path.DirectorySeparatorChar);
            builder.DataSource = file;
            Inner = new SqliteConnection(builder.ConnectionString);
        }

        public void Open()
        {
            bool created = !File.Exists(file);
            Inner.Open();
            if (created && File.Exists(file + ".sql"))
            {
                using (SqliteCommand cmd = new SqliteCommand(File.ReadAllText(file + ".sql"), Inner))
                    cmd.ExecuteNonQuery();
            }
        }

        public void Close()
        {
            Inner.Close();
        }

        public void Dispose()
        {
            Inner.Dispose();
        }
    }

    public sealed class SqlCeCommand : IDisposable
    {
        private readonly SqliteCommand inner;

        public SqlCeCommand(string commandText, SqlCeConnection connection)
        {
            inner = new SqliteCommand(commandText, connection.Inner);
        }

        public string CommandText
        {
            get { return inner.CommandText; }
            set { inner.CommandText = value; }
        }

        public CommandType CommandType
        {
            get { return inner.CommandType; }
            set { inner.CommandType = value; }
        }

        public SqlCeParameterCollection Parameters
        {
            get { return new SqlCeParameterCollection(inner.Parameters); }
        }

        public int ExecuteNonQuery()
        {
            return inner.ExecuteNonQuery();
        }

        public object ExecuteScalar()
        {
            return inner.ExecuteScalar();
        }

        public SqlCeDataReader ExecuteReader()
        {
            return new SqlCeDataReader(inner.ExecuteReader());
        }

        public SqlCeResultSet ExecuteResultSet(ResultSetOptions options)
        {
            // options is ignored and the result is a plain forward-only reader, while SQL Server
            // Compact honours Updatable and Scrollable.
            return new SqlCeResultSet(inner.ExecuteReader());
        }

        public void Dispose()
        {
            inner.Dispose();
        }
    }

    public sealed class SqlCeParameterCollection
    {
        private readonly SqliteParameterCollection inner;

        internal SqlCeParameterCollection(SqliteParameterCollection inner)
        {
            this.inner = inner;
        }

        public void AddWithValue(string parameterName, object value)
        {
            inner.AddWithValue(parameterName, value);
        }

        public void Clear()
        {
            inner.Clear();
        }
    }

    public class SqlCeDataReader : IDisposable
    {
        protected readonly SqliteDataReader Reader;

        internal SqlCeDataReader(SqliteDataReader reader)
        {
            Reader = reader;
        }

        public object this[string name]
        {
            get { return Reader[name]; }
        }

        public bool HasRows
        {
            get { return Reader.HasRows; }
        }

        public bool Read()
        {
            return Reader.Read();
        }

        public void Close()
        {
            Reader.Close();
        }

        public void Dispose()
        {
            Reader.Dispose();
        }
    }

    public sealed class SqlCeResultSet : SqlCeDataReader
    {
        internal SqlCeResultSet(SqliteDataReader reader) : base(reader)
        {
        }
    }
}
