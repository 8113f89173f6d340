using System.Data;
using System.Data.Common;
using System.Transactions;
using CyvaTor.Business.Entities;
using System.Configuration;

namespace CyvaTor.DBAccess
{
    /// <summary>
    /// DataTransaction
    /// </summary>
    public class DataTransaction
    {
        /// <summary>
        /// Stays null unless BeginTransaction runs; CloseConnection leaves the connection open
        /// while this is non-null.
        /// </summary>
        private DbTransaction _transaction;

        /// <summary>
        /// Provider as factory
        /// </summary>
        protected DbProviderFactory Factory;

        /// <summary>
        /// Connection
        /// </summary>
        protected DbConnection Connection;

        /// <summary>
        /// Transaction
        /// </summary>
        protected DbTransaction Transaction
        {
            get
            {
                return _transaction;
            }
        }

        /// <summary>
        /// Get value from config for connection string name
        /// </summary>
        protected string DefaultProviderName
        {
            get
            {
                // The connection string entry must be named "sqlConnection" in the application
                // configuration, and its provider name picks the DbProviderFactory.
                return ConfigurationManager.ConnectionStrings["sqlConnection"].ProviderName;
            }
        }

        /// <summary>
        /// Get value from config for connection string value
        /// </summary>
        protected string DefaultConnectionString
        {
            get
            {
               return ConfigurationManager.ConnectionStrings["sqlConnection"].ConnectionString;
            }
        }

        /// <summary>
        /// Open connection
        /// </summary>
        public void OpenConnection()
        {
            // The factory is rebuilt on every call, so reopening a closed connection also replaces
            // Factory and Connection with new instances.
            Factory = DbProviderFactories.GetFactory(DefaultProviderName);
            Connection = Factory.CreateConnection();
            Connection.ConnectionString = DefaultConnectionString;
            Connection.Open();
        }

        /// <summary>
        /// Close connection
        /// </summary>
        public void CloseConnection()
        {
            // A pending transaction keeps the connection open; Commit and Rollback clear the
            // transaction first, so their own close call goes through.
            if (Connection.State != ConnectionState.Closed && _transaction == null)
                Connection.Close();
        }

        /// <summary>
        /// initializing DataTransaction
        /// </summary>
        public DataTransaction()
        {
            // The connection is opened on construction, so every new instance holds an open
            // connection until CloseConnection is called.
            OpenConnection();
            _transaction = null;
        }

        /// <summary>
        /// Execute store procedures in transaction scope
        /// </summary>
        /// <param name="cmdArray"></param>
        /// <returns></returns>
        protected bool ExecuteInTransaction(DbCommand[] cmdArray)
        {
            bool result = true;
            try
            {
                // Commands run inside an ambient TransactionScope; if Complete is not reached,
                // disposing the scope rolls back everything executed so far.
                using (TransactionScope ts = new TransactionScope())
                {
                    // The constructor has already opened the connection outside the scope, so it
                    // is closed and opened again here to enlist in the scope's transaction.
                    CloseConnection();
                    Connection.Open();
                    foreach (DbCommand dc in cmdArray)
                    {
                        dc.Connection = Connection;
                        dc.ExecuteNonQuery();
                    }
                    // The connection is closed before Complete, so the scope's outcome decides
                    // whether all commands in the array commit together.
                    CloseConnection();
                    ts.Complete();
                    result = true;
                }
            }
            catch (DbException)
            {
                // Any database error ends the whole batch; the scope is disposed without Complete
                // and the caller only sees false.
                CloseConnection();
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Begin transaction
        /// </summary>
        protected void BeginTransaction()
        {
            // The returned transaction is not assigned to commands here, so callers must set it on
            // each command before running it.
            _transaction = Connection.BeginTransaction();
        }

        /// <summary>
        /// Commit transaction
        /// </summary>
        protected virtual void Commit()
        {
            // The field is cleared before closing, because CloseConnection skips the close while a
            // transaction is held.
            _transaction.Commit();
            _transaction = null;
            CloseConnection();
        }

        /// <summary>
        /// Rollback transaction
        /// </summary>
        protected virtual void Rollback()
        {
            _transaction.Rollback();
            _transaction = null;
            CloseConnection();
        }
    }
}
