using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Data.Odbc;
using System.Data.Common;
namespace CyvaTor.DBAccess
{
    /// <summary>
    /// Database access layer
    /// DBAccess class inherit from DataTransaction class
    /// </summary>
    public class DBAccess :DataTransaction
    {
        /// <summary>
        /// initializing new instance of DBAccess class
        /// </summary>
        public DBAccess()
        {
        }

        /// <summary>
        /// Create a new instance from DbCommand based on the current connection.
        /// Default behavior will open new connection to Database
        /// if connection state is close or connection state is broken.
        /// </summary>
        /// <param name="commandName">name of Sql Stored Procedure</param>
        /// <param name="commandType">type of the command</param>
        public DbCommand CreateCommand(string commandName, CommandType commandType)
        {
            //check if the data base cuurently open if not

            if (Connection.State == ConnectionState.Closed || Connection.State == ConnectionState.Broken)
                OpenConnection();

            //Create new instance of DbCommand with the given command type
            DbCommand cmd = Connection.CreateCommand();
            // The command is bound to the current connection; if this creates a new connection,
            // the earlier one is dropped without being closed.
            cmd.CommandType = commandType;
            cmd.CommandText = commandName;
            return cmd;
        }

        /// <summary>
        /// Create a new instance from DbCommand
        /// </summary>
        /// <param name="commandName"></param>
        /// <returns></returns>
        public DbCommand CreateCommand(string commandName)
        {
            // Stored procedure is the default command type for the one-argument overload.
            DbCommand cmd = CreateCommand(commandName, CommandType.StoredProcedure);
            if (Transaction ==null)
            {
                // Parameters are fetched from the server only when no transaction is active;
                // otherwise the caller must add each parameter itself.
                this.DeriveParameters(cmd);
            }
            return cmd;
        }        

        /// <summary>
        /// Create a new instance of stored procedure input parameter
        /// </summary>
        /// <param name="cmd"></param>
        /// <param name="parameterName"></param>
        /// <param name="type"></param>
        /// <param name="value"></param>
        /// <returns></returns>
       public DbParameter CreateParameter(DbCommand cmd,
                                          string parameterName,
                                          DbType type,
                                          object value)
        {
            return CreateParameter(cmd, parameterName, type, value, true);
        }
 
        /// <summary>
        /// Create a new instance of stored procedure out parameter
        /// </summary>
        /// <param name="cmd"></param>
        /// <param name="parameterName"></param>
        /// <param name="type"></param>
        /// <param name="value"></param>
        /// <param name="isInput"></param>
        /// <returns></returns>
       public DbParameter CreateParameter(DbCommand cmd,
                                          string parameterName,
                                          DbType type,
                                          object value,
                                          bool isInput)
        {
            // Returns null when the parameter already exists; only its value is updated, and its
            // direction and type are kept.
            DbParameter param = null;
            //check if this data command not contain parameter with the same name
            if (!cmd.Parameters.Contains(parameterName))
            {
                //create a new instance
                param = cmd.CreateParameter();
                //Set propeties
                param.ParameterName = parameterName;
                param.DbType = type;
                param.Value = value;
                param.Direction = isInput ? ParameterDirection.Input : ParameterDirection.Output;
                //Add new parameter
                cmd.Parameters.Add(param);
            }
            else //Override the value
            {
                // The lookup by name follows the provider's name matching, so existing derived
                // parameters such as "@ID" get their value replaced here.
                cmd.Parameters[parameterName].Value = value;
            }
            return param;
        }

        /// <summary>
        /// Get DataTaple from DbCommand parameter
        /// </summary>
        /// <param name="cmd"></param>
        /// <returns></returns>
        public DataTable GetDataTable(DbCommand cmd)
        {
            //if connection has not opened yet
            if (Connection.State == ConnectionState.Closed || Connection.State == ConnectionState.Broken)
                OpenConnection();
            //set Connection 
            cmd.Connection = Connection;
            //create new instance of data table
            DataTable dt = new DataTable();
            try
            {
                //Read data from database
                DbDataReader reader = cmd.ExecuteReader();
                //load all data in data table object
                dt.Load(reader);
            }
            finally
            {
                //close connection
                CloseConnection();
            }
            // The reader is fully loaded into the table, and the connection is closed before the
            // table is returned.
            return dt;
        }

        /// <summary>
        /// Get Sql reader from Db command
        /// </summary>
        /// <param name="cmd"></param>
        /// <returns></returns>
        public DbDataReader GetReader(DbCommand cmd)
        {
            //declare
            DbDataReader reader = null;
            // A broken connection is replaced by a new one, not repaired.
            if (Connection.State == ConnectionState.Closed || Connection.State == ConnectionState.Broken)
                OpenConnection();
            cmd.Connection = Connection;

            try
            {
                // After the check above this is normally already open; it only opens one that
                // still reports another state.
                if (!(cmd.Connection.State == ConnectionState.Open))
                     cmd.Connection.Open();

                    // The caller owns the reader and must read it before closing the connection;
                    // CloseConnection right after this would make the reader unusable.
                    reader = cmd.ExecuteReader();
                    //don't forget close connection from the class used this method
            }
            catch (DbException)
            {
                // Rethrows without changing anything; the reader is not created, and the
                // connection stays open.
                throw ;
            }
            return reader;
        }

        /// <summary>
        /// Derive Parameters
        /// </summary>
        /// <param name="cmd"></param>
        /// <returns></returns>
        protected bool DeriveParameters(DbCommand cmd)
        {

            bool result = false;
            // The derive call asks the server for the procedure's parameters, so the connection
            // must be open and the procedure must exist.
            if (cmd.Connection.State == ConnectionState.Closed)
                cmd.Connection.Open();

            //Store procedure must be exist in the database.
            if (cmd.GetType() == typeof(SqlCommand))
            {
                // Derived parameters keep the procedure's directions, including output ones such
                // as "@ReturnMessage", and include the return value parameter.
                SqlCommandBuilder.DeriveParameters((SqlCommand)cmd);
                result = true;
            }

            // The exact runtime type is compared, so a subclass of these command types is not
            // handled and the method returns false.
            if (cmd.GetType() == typeof(OleDbCommand))
            {

                OleDbCommandBuilder.DeriveParameters((OleDbCommand)cmd);
                result = true;
            }

            if (cmd.GetType() == typeof(OdbcCommand))
            {

                OdbcCommandBuilder.DeriveParameters((OdbcCommand)cmd);
                result = true;
            }
            return result;
        }

     }
}
