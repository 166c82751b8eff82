// Stand-in for MySql.Data.Entity, the MySQL provider of .NET's own Entity Framework (System.Data.Entity), which no registry
// here serves: the ADO.NET factory registered under the invariant name "MySql.Data.MySqlClient", whose connections, commands
// and parameters are those of the served MySql.Data, and which gives System.Data.Entity its DbProviderServices.
using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Reflection;
using MySql.Data.MySqlClient;

namespace MySql.Data.Entity
{
    public sealed class MySqlEntityFactory : DbProviderFactory, IServiceProvider
    {
        public static readonly MySqlEntityFactory Instance = new MySqlEntityFactory();

        // Mono's System.Data.Entity is built without its schema files (System.Data.Resources.*.xsd) and reads no model
        // without them; the served EntityFramework package's assembly, copied beside this one, holds them by the same names.
        static MySqlEntityFactory()
        {
            AppDomain.CurrentDomain.ResourceResolve += (sender, e) =>
                e.Name.StartsWith("System.Data.Resources.") && e.RequestingAssembly == typeof(DbProviderServices).Assembly
                    ? Assembly.LoadFrom(Path.Combine(Path.GetDirectoryName(typeof(MySqlEntityFactory).Assembly.Location), "EntityFramework.dll"))
                    : null;
        }

        public override DbConnection CreateConnection() { return new MySqlEntityConnection(); }
        public override DbCommand CreateCommand() { return new MySqlEntityCommand(new MySqlCommand(), null); }
        public override DbParameter CreateParameter() { return new MySqlParameter(); }
        public override DbConnectionStringBuilder CreateConnectionStringBuilder() { return new MySqlConnectionStringBuilder(); }

        public object GetService(Type serviceType)
        {
            return serviceType == typeof(DbProviderServices) ? MySqlProviderServices.Instance : null;
        }
    }

    /// <summary>A MySqlConnection that names this factory as its provider (System.Data.Entity finds the services through it).</summary>
    public sealed class MySqlEntityConnection : DbConnection
    {
        internal readonly MySqlConnection Inner = new MySqlConnection();

        public MySqlEntityConnection() { Inner.StateChange += (sender, e) => OnStateChange(e); }

        public override string ConnectionString { get { return Inner.ConnectionString; } set { Inner.ConnectionString = value; } }
        public override string Database { get { return Inner.Database; } }
        public override string DataSource { get { return Inner.DataSource; } }
        public override string ServerVersion { get { return Inner.ServerVersion; } }
        public override ConnectionState State { get { return Inner.State; } }
        protected override DbProviderFactory DbProviderFactory { get { return MySqlEntityFactory.Instance; } }
        public override void ChangeDatabase(string databaseName) { Inner.ChangeDatabase(databaseName); }
        public override void Open() { Inner.Open(); }
        public override void Close() { Inner.Close(); }
        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            return isolationLevel == IsolationLevel.Unspecified ? Inner.BeginTransaction() : Inner.BeginTransaction(isolationLevel);
        }
        protected override DbCommand CreateDbCommand() { return new MySqlEntityCommand(new MySqlCommand(), null) { Connection = this }; }
        protected override void Dispose(bool disposing) { if (disposing) Inner.Dispose(); base.Dispose(disposing); }
    }

    /// <summary>
    /// A MySqlCommand on a MySqlEntityConnection. A query's command reads its columns as the types the query tree gives them
    /// (MySQL answers COUNT as BIGINT and a truth value as an integer, where the tree has Int32 and Boolean).
    /// </summary>
    public sealed class MySqlEntityCommand : DbCommand, ICloneable
    {
        readonly MySqlCommand _inner;
        readonly Type[] _columnTypes;
        DbConnection _connection;

        internal MySqlEntityCommand(MySqlCommand inner, Type[] columnTypes)
        {
            _inner = inner;
            _columnTypes = columnTypes;
        }

        public override string CommandText { get { return _inner.CommandText; } set { _inner.CommandText = value; } }
        public override int CommandTimeout { get { return _inner.CommandTimeout; } set { _inner.CommandTimeout = value; } }
        public override CommandType CommandType { get { return _inner.CommandType; } set { _inner.CommandType = value; } }
        public override bool DesignTimeVisible { get { return false; } set { } }
        public override UpdateRowSource UpdatedRowSource { get { return _inner.UpdatedRowSource; } set { _inner.UpdatedRowSource = value; } }
        protected override DbParameterCollection DbParameterCollection { get { return _inner.Parameters; } }
        protected override DbTransaction DbTransaction { get { return _inner.Transaction; } set { _inner.Transaction = (MySqlTransaction)value; } }

        protected override DbConnection DbConnection
        {
            get { return _connection; }
            set { _connection = value; _inner.Connection = value == null ? null : ((MySqlEntityConnection)value).Inner; }
        }

        public override void Cancel() { _inner.Cancel(); }
        public override void Prepare() { _inner.Prepare(); }
        protected override DbParameter CreateDbParameter() { return _inner.CreateParameter(); }
        public override int ExecuteNonQuery() { return _inner.ExecuteNonQuery(); }
        public override object ExecuteScalar() { return _inner.ExecuteScalar(); }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            DbDataReader reader = _inner.ExecuteReader(behavior);
            return _columnTypes == null ? reader : new TypedReader(reader, _columnTypes);
        }

        public object Clone() { return new MySqlEntityCommand((MySqlCommand)_inner.Clone(), _columnTypes); }
    }

    /// <summary>Reads each column as the given type.</summary>
    sealed class TypedReader : DbDataReader
    {
        readonly DbDataReader _reader;
        readonly Type[] _types;

        public TypedReader(DbDataReader reader, Type[] types) { _reader = reader; _types = types; }

        public override object GetValue(int ordinal)
        {
            object value = _reader.GetValue(ordinal);
            return value is DBNull || value.GetType() == _types[ordinal] ? value : Convert.ChangeType(value, _types[ordinal], CultureInfo.InvariantCulture);
        }

        public override int GetValues(object[] values)
        {
            int count = Math.Min(values.Length, FieldCount);
            for (int i = 0; i < count; i++) values[i] = GetValue(i);
            return count;
        }

        public override Type GetFieldType(int ordinal) { return _types[ordinal]; }
        public override bool GetBoolean(int ordinal) { return (bool)GetValue(ordinal); }
        public override byte GetByte(int ordinal) { return (byte)GetValue(ordinal); }
        public override char GetChar(int ordinal) { return (char)GetValue(ordinal); }
        public override DateTime GetDateTime(int ordinal) { return (DateTime)GetValue(ordinal); }
        public override decimal GetDecimal(int ordinal) { return (decimal)GetValue(ordinal); }
        public override double GetDouble(int ordinal) { return (double)GetValue(ordinal); }
        public override float GetFloat(int ordinal) { return (float)GetValue(ordinal); }
        public override Guid GetGuid(int ordinal) { return (Guid)GetValue(ordinal); }
        public override short GetInt16(int ordinal) { return (short)GetValue(ordinal); }
        public override int GetInt32(int ordinal) { return (int)GetValue(ordinal); }
        public override long GetInt64(int ordinal) { return (long)GetValue(ordinal); }
        public override string GetString(int ordinal) { return (string)GetValue(ordinal); }
        public override object this[int ordinal] { get { return GetValue(ordinal); } }
        public override object this[string name] { get { return GetValue(GetOrdinal(name)); } }
        public override long GetBytes(int ordinal, long offset, byte[] buffer, int bufferOffset, int length) { return _reader.GetBytes(ordinal, offset, buffer, bufferOffset, length); }
        public override long GetChars(int ordinal, long offset, char[] buffer, int bufferOffset, int length) { return _reader.GetChars(ordinal, offset, buffer, bufferOffset, length); }
        public override string GetDataTypeName(int ordinal) { return _reader.GetDataTypeName(ordinal); }
        public override string GetName(int ordinal) { return _reader.GetName(ordinal); }
        public override int GetOrdinal(string name) { return _reader.GetOrdinal(name); }
        public override bool IsDBNull(int ordinal) { return _reader.IsDBNull(ordinal); }
        public override int FieldCount { get { return _reader.FieldCount; } }
        public override bool HasRows { get { return _reader.HasRows; } }
        public override bool IsClosed { get { return _reader.IsClosed; } }
        public override int RecordsAffected { get { return _reader.RecordsAffected; } }
        public override int Depth { get { return _reader.Depth; } }
        public override bool Read() { return _reader.Read(); }
        public override bool NextResult() { return _reader.NextResult(); }
        public override void Close() { _reader.Close(); }
        public override DataTable GetSchemaTable() { return _reader.GetSchemaTable(); }
        public override IEnumerator GetEnumerator() { return new DbEnumerator(this); }
        protected override void Dispose(bool disposing) { if (disposing) _reader.Dispose(); base.Dispose(disposing); }
    }
}
