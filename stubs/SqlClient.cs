// Stand-in for SQL Server's System.Data.SqlClient, which can't run on these machines: only the
// members that the project calls, each handed on to MySqlConnector and a MariaDB server.
using System.Data;
using System.Data.Common;
using MySqlConnector;

namespace System.Data.SqlClient
{
    /// <summary>
    /// Provider factory registered under the name "System.Data.SqlClient".
    /// </summary>
    public sealed class SqlClientFactory : DbProviderFactory
    {
        public static readonly SqlClientFactory Instance = new SqlClientFactory();

        /// <summary>
        /// This factory overrides only CreateConnection, so CreateCommand, CreateParameter and the
        /// other creators fall back to DbProviderFactory and return null, unlike SqlClient's
        /// factory, which returns its own types.
        /// </summary>
        public override DbConnection CreateConnection() => new SqlConnection();
    }

    /// <summary>
    /// Connection over a MySqlConnection.
    /// </summary>
    public sealed class SqlConnection : DbConnection
    {
        internal readonly MySqlConnection Inner = new MySqlConnection();

        public override string ConnectionString
        {
            get => Inner.ConnectionString;
            set => Inner.ConnectionString = value;
        }

        public override string Database => Inner.Database;

        public override string DataSource => Inner.DataSource;

        public override string ServerVersion => Inner.ServerVersion;

        public override ConnectionState State => Inner.State;

        public override void ChangeDatabase(string databaseName) => Inner.ChangeDatabase(databaseName);

        public override void Close() => Inner.Close();

        public override void Open() => Inner.Open();

        /// <summary>
        /// Transactions come back as MySqlTransaction rather than SqlTransaction, and
        /// SqlCommand.Transaction casts any value it is given to that type.
        /// </summary>
        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) => Inner.BeginTransaction(isolationLevel);

        protected override DbCommand CreateDbCommand() => new SqlCommand { Connection = this };
    }

    /// <summary>
    /// Command over a MySqlCommand; its parameters, reader and transaction are MySqlConnector's.
    /// </summary>
    public sealed class SqlCommand : DbCommand
    {
        internal readonly MySqlCommand Inner = new MySqlCommand();
        private SqlConnection _connection;

        public override string CommandText
        {
            get => Inner.CommandText;
            set => Inner.CommandText = value;
        }

        public override int CommandTimeout
        {
            get => Inner.CommandTimeout;
            set => Inner.CommandTimeout = value;
        }

        public override CommandType CommandType
        {
            get => Inner.CommandType;
            set => Inner.CommandType = value;
        }

        public override bool DesignTimeVisible { get; set; }

        public override UpdateRowSource UpdatedRowSource
        {
            get => Inner.UpdatedRowSource;
            set => Inner.UpdatedRowSource = value;
        }

        protected override DbConnection DbConnection
        {
            get => _connection;
            set
            {
                _connection = (SqlConnection)value;
                Inner.Connection = _connection?.Inner;
            }
        }

        protected override DbParameterCollection DbParameterCollection => Inner.Parameters;

        protected override DbTransaction DbTransaction
        {
            get => Inner.Transaction;
            set => Inner.Transaction = (MySqlTransaction)value;
        }

        public override void Cancel() => Inner.Cancel();

        protected override DbParameter CreateDbParameter() => Inner.CreateParameter();

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) => Inner.ExecuteReader(behavior);

        public override int ExecuteNonQuery() => Inner.ExecuteNonQuery();

        public override object ExecuteScalar() => Inner.ExecuteScalar();

        public override void Prepare() => Inner.Prepare();
    }

    /// <summary>
    /// Reads a stored procedure's parameters from the server.
    /// </summary>
    public static class SqlCommandBuilder
    {
        public static void DeriveParameters(SqlCommand command) => MySqlCommandBuilder.DeriveParameters(command.Inner);
    }
}
