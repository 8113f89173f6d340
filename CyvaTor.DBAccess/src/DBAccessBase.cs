using System;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Reflection;
using CyvaTor.Business.Entities;

namespace CyvaTor.DBAccess
{
    #region Utils
    /// <summary>
    /// Utilities class
    /// </summary>
    public static class Utils
    {
        #region ProcedureType
        /// <summary>
        /// Store procedure type
        /// </summary>
        public enum ProcedureType
        {
            /// <summary>
            /// Each value picks one of the four names on SPNamesAttribute.
            /// </summary>
            List = 0,
            Select = 1,
            Save = 2,
            Delete = 3
        }
        #endregion

        #region EntityException
        /// <summary>
        /// Store Procedures do not supports the operation
        /// </summary>
        /// <typeparam name="entityType"></typeparam>
        public class EntityException<entityType> : Exception
        {
            /// <summary>
            /// initializing new instance of EntityException
            /// </summary>
            public EntityException()
                : base(typeof(entityType).Name + " does not support this action")
            {
            }

            /// <summary>
            /// initializing new instance of EntityException for an action
            /// </summary>
            /// <param name="action"></param>
            public EntityException(string action)
                : base(typeof(entityType).Name + " does not support " + action + " action")
            {
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Get store procedure name
        /// </summary>
        /// <param name="objType">entity type</param>
        /// <param name="type">store procedure type<see cref="ProcedureType"/></param>
        /// <returns>the store procedure name</returns>
        public static string GetProcedureName(Type objType, ProcedureType type)
        {
            // An empty result means no procedure; callers test for string.Empty and throw
            // EntityException.
            string result = string.Empty;

            //Check the sp name
            object[] myAttributes = objType.GetCustomAttributes(typeof(SPNamesAttribute), false);
            // Only the first SPNamesAttribute on the type itself is read; inherited attributes are
            // reached through the base-type recursion below.
            if (myAttributes != null && myAttributes.Length > 0)
            {
                //Get the name
                SPNamesAttribute spAttri = myAttributes[0] as SPNamesAttribute;
                //Cace Type
                switch (type)
                {
                    // A null attribute property yields null, which differs from string.Empty, so
                    // the base-class fallback is skipped and callers comparing with string.Empty
                    // do not throw.
                    case ProcedureType.List:
                        result = spAttri.ListProcedure;
                        break;
                    case ProcedureType.Select:
                        result = spAttri.SelectProcedure;
                        break;
                    case ProcedureType.Save:
                        result = spAttri.SaveProcedure;
                        break;
                    case ProcedureType.Delete:
                        result = spAttri.DeleteProcedure;
                        break;
                }
            }

            //Check if the base class has a SP name
            if (result == string.Empty && objType.BaseType != null && objType.BaseType.IsClass)
                result = GetProcedureName(objType.BaseType, type);

            return result;
        }

        /// <summary>
        /// Get store procedure name
        /// </summary>
        /// <param name="type">store procedure type<see cref="ProcedureType"/></param>
        /// <returns>the store procedure name</returns>
        public static string GetProcedureName<entityType>(ProcedureType type)
        {
            string result = string.Empty;
            try
            {
                // Any failure to construct, for example no public parameterless constructor, is
                // swallowed and results in an empty name.
                entityType inst = Activator.CreateInstance<entityType>();
                result = GetProcedureName(inst.GetType(), type);
            }
            catch
            {
            }

            return result;
        }

        /// <summary>
        /// Get any propertie value from any type.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        public static object GetPropertyValue<T>(string propertyName)
        {
            // On any failure, including a missing property, this returns an empty string rather
            // than null.
            object result = string.Empty;
            try
            {
                T entity = Activator.CreateInstance<T>();
                PropertyInfo prop = entity.GetType().GetProperty(propertyName);
                result = prop.GetValue(entity, null);
            }
            catch
            {
            }

            return result;
        }

        /// <summary>
        /// Convert type to database type
        /// </summary>
        /// <param name="pType"></param>
        /// <returns></returns>
        public static DbType GetDbType(Type pType)
        {
            //Select DbType based on type
            switch (pType.ToString())
            {
                // Matching is by full type name; nullable types other than DateTime and Int32 fall
                // into the String default.
                case "System.Int16":
                    return DbType.Int16;
                case "System.Int32":
                case "System.Nullable`1[System.Int32]":
                    return DbType.Int32;
                case "System.Int64":
                    return DbType.Int64;
                case "System.Single":
                    return DbType.Single;
                case "System.Double":
                    return DbType.Double;
                case "System.Decimal":
                    return DbType.Decimal;
                case "System.DateTime":
                    return DbType.DateTime;
                case "System.Nullable`1[System.DateTime]":
                    return DbType.DateTime;
                case "System.Boolean":
                    return DbType.Boolean;
                case "System.Guid":
                    return DbType.Guid;
                case "System.Byte[]":
                    return DbType.Binary;
                default:
                    // Any other type is sent as String.
                    return DbType.String;
            }
        }
        #endregion
    }
    #endregion

    #region DBAccessBase
    /// <summary>
    /// Operations logic.
    /// </summary>
    public class DBAccessBase
    {
        /// <summary>
        /// add parameters filters to database command before call store procedure
        /// </summary>
        /// <param name="cmd">database command</param>
        /// <param name="filters">list of filters <seealso cref="FilterInfo"/></param>
        /// <returns>DbCommand</returns>
        public static DbCommand AddFilters(DbCommand cmd,FilterInfo[] filters)
        {
            foreach (FilterInfo item in filters)
            {
                // A missing "@" prefix is added, so "Name" and "@Name" both match the same
                // parameter.
                string paramName = item.DbParamName.StartsWith("@") ? item.DbParamName : "@" + item.DbParamName;

              // Null or empty filter values are skipped, so those parameters keep their derived
              // default value.
              if(item.Value!=null && item.Value.ToString()!=string.Empty)
              {
                  // Matching is case-insensitive, and only parameters that already exist are set;
                  // a filter with no matching parameter is dropped without notice.
                  for (int i = 0; i < cmd.Parameters.Count; i++)
                  {
                      if (cmd.Parameters[i].ParameterName.ToLower() == paramName.ToLower())
                      {
                          cmd.Parameters[i].Value = item.Value;
                          break;
                      }
                  }
              }
            }
            return cmd;
        }

        #region GetEntities
        /// <summary>
        /// Get entites list without paging
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="filters"></param>
        /// <param name="spName"></param>
        /// <returns></returns>
        public static DataSourceCollection<T> GetEntities<T>(FilterInfo[] filters, string spName)
            where T : IBaseEntity
        {
            // Constructing DBAccess opens the connection right away; the finally below closes it
            // on every path, a missing procedure name included.
            DBAccess objDB = new DBAccess();
            try
            {
                //if the store procedure name empty
                if (spName == string.Empty)
                    spName = Utils.GetProcedureName<T>(Utils.ProcedureType.List);
                // if the name is still empty throw ex
                if (spName == string.Empty)
                    throw new Utils.EntityException<T>("List");

                //create command
                DbCommand cmd = objDB.CreateCommand(spName);

                //add filter
                if (filters != null)
                    cmd = AddFilters(cmd, filters);

                // The reader is consumed fully before CloseConnection; reversing the order would cut
                // the reader off.
                DbDataReader reader = objDB.GetReader(cmd);
                DataSourceCollection<T> entities = new DataSourceCollection<T>(reader);
                // Output parameters are filled once the reader is closed, so the message is read
                // after that.
                reader.Close();
                try
                {
                    if (cmd.Parameters.Contains("@ReturnMessage"))
                        entities.ResultMessage = cmd.Parameters["@ReturnMessage"].Value.ToString();
                }
                catch { }
                return entities;
            }
            finally
            {
                objDB.CloseConnection();
            }
        }

        /// <summary>
        /// Get entites list without paging
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="filters"></param>
        /// <returns></returns>
        public static DataSourceCollection<T> GetEntities<T>(FilterInfo[] filters)
            where T : IBaseEntity
        {
            // Empty sort arguments are skipped by AddFilters, so only the filters reach the query.
            return GetEntities<T>(string.Empty, string.Empty, filters, string.Empty);
        }

        /// <summary>
        /// Get entites list without filter
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="allowPaging"></param>
        /// <param name="page"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        public static DataSourceCollection<T> GetEntities<T>(bool allowPaging, int page, int pageSize)
            where T : IBaseEntity
        {
            // With allowPaging, page and pageSize go to the procedure as its PageIndex and PageSize
            // parameters; without it, this returns the unpaged list without filters.
            if (allowPaging)
                return GetEntitiesPaging<T>(new Paging(), new[] { new FilterInfo("PageIndex", page), new FilterInfo("PageSize", pageSize) }, string.Empty);
            return GetEntities<T>(new FilterInfo[0]);
        }

        /// <summary>
        /// Get entites list without paging with filters and sorting
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="sortField"></param>
        /// <param name="sortDirection"></param>
        /// <param name="filters"></param>
        /// <returns></returns>
        public static DataSourceCollection<T> GetEntities<T>(string sortField, string sortDirection, FilterInfo[] filters)
            where T : IBaseEntity
        {
            return GetEntities<T>(sortField, sortDirection, filters, string.Empty);
        }

        /// <summary>
        /// Get entites list without paging with filters and sorting
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="sortField"></param>
        /// <param name="sortDirection"></param>
        /// <param name="filters"></param>
        /// <param name="spName"></param>
        /// <returns></returns>
        public static DataSourceCollection<T> GetEntities<T>(string sortField, string sortDirection, FilterInfo[] filters, string spName)
            where T : IBaseEntity
        {
            // The sort field and direction go to the procedure as its SortField and SortDirection
            // parameters.
            return GetEntities<T>((filters ?? new FilterInfo[0]).Concat(new[] { new FilterInfo("SortField", (object)sortField), new FilterInfo("SortDirection", (object)sortDirection) }).ToArray(), spName);
        }
        #endregion

        #region GetEntities
        /// <summary>
        /// Get entites list without filter
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public static DataSourceCollection<T> GetEntities<T>()
            where T : IBaseEntity
        {
            return GetEntities<T>(new FilterInfo[0]);
        }
        #endregion

        #region GetEntitiesPaging
        /// <summary>
        /// Get entites list with paging and filters
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="paging"></param>
        /// <param name="filters"></param>
        /// <param name="spName"></param>
        /// <returns></returns>
        public static DataSourceCollection<T> GetEntitiesPaging<T>(Paging paging, FilterInfo[] filters, string spName)
            where T : IBaseEntity
        {
            // The paging argument must not be null; it is filled with the values from the
            // procedure's first result set.
            DBAccess objDB = new DBAccess();
            try
            {
                //if the store procedure name empty
                if (spName == string.Empty)
                    spName = Utils.GetProcedureName<T>(Utils.ProcedureType.List);
                // if the name is still empty throw ex
                if (spName == string.Empty)
                    throw new Utils.EntityException<T>("List");

                //create command
                DbCommand cmd = objDB.CreateCommand(spName);

                //add filter
                if (filters != null)
                    cmd = AddFilters(cmd, filters);
                DbDataReader reader = objDB.GetReader(cmd);
                DataSourceCollection<T> entities = new DataSourceCollection<T>(reader, paging, string.Empty);
                // As with the unpaged list, @ReturnMessage is read once the reader is closed.
                reader.Close();
                try 
                { 
                    if (cmd.Parameters.Contains("@ReturnMessage"))
                        entities.ResultMessage = cmd.Parameters["@ReturnMessage"].Value.ToString();
                }
                catch
                { }
                return entities;
            }
            finally
            {
                objDB.CloseConnection();
            }
        }
        #endregion

        #region GetEntity
        /// <summary>
        /// Get entity by ID
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="id"></param>
        /// <returns></returns>
       public static T GetEntity<T>(int id)
            where T : IBaseEntity
        {
            T result;
            // The name is checked before id, so an entity without a Select procedure throws even
            // for id 0.
            string spName = Utils.GetProcedureName<T>(Utils.ProcedureType.Select);

            if (spName == "")
                throw new Utils.EntityException<T>("Select");

            // Ids of zero or less skip the database and return a new default instance, which lets
            // callers start a blank entity for insert.
            if (id > 0)
                result = Mapper.GetEntity<T>(id, spName);
            else
                result = Activator.CreateInstance<T>();

            return result;
        }
        #endregion

        #region SaveEntity
        /// <summary>
        /// Insert/Update the business entity
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="entity"></param>
        /// <returns></returns>
        public static T SaveEntity<T>(T entity)
            where T : IBaseEntity
        {
            //Decalre an object of entity
            Type type = entity.GetType();
            //Get propertie from entity
            PropertyInfo[] pros = type.GetProperties();
            // Opens a connection, which is closed again if a missing procedure name throws below.
            DBAccess objDB = new DBAccess();
            //Objtian sp save name
            string spName = Utils.GetProcedureName<T>(Utils.ProcedureType.Save);
            //if the name is empty
            if (spName == string.Empty)
            {
                objDB.CloseConnection();
                throw new Utils.EntityException<T>("Save");
            }
            
            //create DbCommand
            DbCommand cmd = objDB.CreateCommand(spName);

            //Read the name of property from Map app
            foreach (PropertyInfo pro in pros)
            {
                //Get attribute type
                object[] myAttributes = pro.GetCustomAttributes(typeof(MapFieldAttribute), false);
                // Only properties declared with MapFieldAttribute and matching a derived parameter
                // are sent; the rest keep their default from derivation.
                if (myAttributes.Length > 0)
                {
                    MapFieldAttribute fdAttr = myAttributes[0] as MapFieldAttribute;
                    if (fdAttr != null)
                    {
                        // DbField names are written with or without "@"; one is added when it is
                        // missing.
                        string parameterName = fdAttr.DbField.StartsWith("@") ? fdAttr.DbField : "@" + fdAttr.DbField;

                        //Check of the name if it=existed
                        if (cmd.Parameters.Contains(parameterName) == true)
                        {
                            //Set the parameter type
                            cmd.Parameters[parameterName].DbType = Utils.GetDbType(pro.PropertyType);
                            //Get the value from business entity
                            try
                            {
                                // A null property value is sent as DBNull; a getter that throws
                                // removes the parameter, so the procedure sees it as not supplied.
                                object parameterValue = pro.GetValue(entity, null);
                                if (parameterValue != null)
                                    cmd.Parameters[parameterName].Value = parameterValue;
                                else
                                {
                                    cmd.Parameters[parameterName].Value = DBNull.Value;
                                }
                            }
                            catch
                            {
                                //Remove the parameter, becaz we dont want read it
                                cmd.Parameters.Remove(parameterName);
                            }
                        }
                    }
                }
            }

            //Note:The ID always will be in the input and the output
            if (cmd.Parameters.Contains("@ID"))
            {
                // @ID is sent both ways, so an insert can return the new id through the same
                // parameter.
                cmd.Parameters["@ID"].Direction = ParameterDirection.InputOutput;
            }
            try
            {
                //Execute 
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                // Wraps the error with the same message after closing the connection.
                objDB.CloseConnection();
                throw new Exception(ex.Message, ex);
            }

            try
            {
                //set the ID 
                entity.ID =int.Parse(cmd.Parameters["@ID"].Value.ToString());
            }
            catch (Exception) { }

            try
            {
                //set return message
                if (cmd.Parameters.Contains("@ReturnMessage"))
                    entity.ReturnMessage = cmd.Parameters["@ReturnMessage"].Value.ToString();
            }
            catch (Exception) { }

            objDB.CloseConnection();
            return entity;
        }
        #endregion

        #region DeleteEntity
        /// <summary>
        /// Delete entity by ID
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="id"></param>
        /// <returns></returns>
        public static bool DeleteEntity<T>(int id)
            where T : IBaseEntity
        {
            DBAccess objDB = new DBAccess();
            try
            {
                //Get del sp name
                string spName = Utils.GetProcedureName<T>(Utils.ProcedureType.Delete);
                if (spName == string.Empty)
                    throw new Utils.EntityException<T>("Delete");
                //create command
                DbCommand cmd = objDB.CreateCommand(spName);
                //Add ID parameter
                cmd.Parameters["@ID"].Value = id;
                //execute
                cmd.ExecuteNonQuery();
            }
            finally
            {
                objDB.CloseConnection();
            }
            return true;
        }
        #endregion

        #region DeleteEntities
        /// <summary>
        /// Delete entitis with filters
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="filters"></param>
        /// <returns></returns>
        public static bool DeleteEntities<T>(FilterInfo[] filters)
            where T : IBaseEntity
        {
            DBAccess objDB = new DBAccess();
            try
            {
                // Uses the same Delete procedure as DeleteEntity, with the filters applied to its
                // derived parameters.
                string spName = Utils.GetProcedureName<T>(Utils.ProcedureType.Delete); 
                if (spName == string.Empty)
                    throw new Utils.EntityException<T>("Delete");
                DbCommand cmd = objDB.CreateCommand(spName);
                //add filter
                if (filters != null)
                    cmd = AddFilters(cmd, filters);

                // Returns true on every path that completes without an exception.
                cmd.ExecuteNonQuery();
            }
            finally
            {
                objDB.CloseConnection();
            }
            return true;
        }
        #endregion

        #region ExecuteProcedure

        /// <summary>
        /// execute store procedure with input filters
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="filters"></param>
        /// <param name="spName"></param>
        /// <returns></returns>
        public static int ExecuteProcedure<T>(FilterInfo[] filters, string spName)
            where T : IBaseEntity
        {
            int retValue = 0;
            DBAccess objDB = new DBAccess();
            try
            {
                // The procedure name must be given; there is no attribute fallback here, unlike the
                // list and save methods.
                if (spName == string.Empty)
                    throw new Utils.EntityException<T>("Execute Procedure");

                //create command
                DbCommand cmd = objDB.CreateCommand(spName);

                //add filter
                if (filters != null)
                    cmd = AddFilters(cmd, filters);

                cmd.ExecuteNonQuery();
                // The procedure must expose an @ID parameter; its value after execution is parsed as
                // the result, and a null or non-numeric value throws.
                retValue = Convert.ToInt32(cmd.Parameters["@ID"].Value.ToString());
            }
            finally
            {
                objDB.CloseConnection();
            }
            return retValue;
        }
        #endregion
    }
    #endregion

    #region FilterInfo
    /// <summary>
    /// Filter information.
    /// </summary>
    [Serializable ]
    public class FilterInfo
    {
        #region Attribute and Constructor
        private string _dbParam = string.Empty;
        private string _name = string.Empty;
        /// <summary>
        /// Defaults to string when a constructor does not set a type.
        /// </summary>
        private Type _dataType = typeof(string);
        private object _value = null;
        /// <summary>
        /// DataSource and Name are not read by the data access methods; only DbParamName and Value
        /// affect commands.
        /// </summary>
        private object _dataSource = null;

        /// <summary>
        /// Get or Set name of the row
        /// </summary>
        public string Name
        { get { return _name; } set { _name = value; } }

        /// <summary>
        /// Get or Set name of store procedure parameter
        /// </summary>
        public string DbParamName
        { get { return _dbParam; } set { _dbParam = value; } }

        /// <summary>
        /// Get or Set data source of the auto complete
        /// </summary>
        public object DataSource
        { get { return _dataSource; } set { _dataSource = value; } }

        /// <summary>
        /// Get or Set data type for store procedure input parameter
        /// </summary>
        public Type ValueType
        { get { return _dataType; } set { _dataType = value; } }

        /// <summary>
        /// Set or Get the input value 
        /// </summary>
        public object Value
        { get { return _value; } set { _value = value; } }

        /// <summary>
        /// Init FilterInfo instance with default parameters
        /// </summary>
        /// <param name="paramName">Name of param</param>
        /// <param name="name">the name of row</param>
        /// <param name="data">Suggestion Data</param>
        /// <param name="dbType">dbType</param>
        public FilterInfo(string paramName, string name, object data, Type dbType)
        {
            _dataSource = data;
            //set data type of the param.
            _dataType = dbType;
            //name of the param
            _dbParam = paramName;
            //the name of row
            _name = name;
        }

        /// <summary>
        /// Init FilterInfo instance without data type
        /// </summary>
        /// <param name="paramName">Name of param</param>
        /// <param name="name">the name of row</param>
        /// <param name="label">the label of row</param>
        /// <param name="data">Suggestion Data</param>
        public FilterInfo(string paramName, string name, string label, object data)
        {
            // The label argument is accepted but not stored, and the type stays string.
            _dataSource = data;
            //name of the param
            _dbParam = paramName;
            //the name of row
            _name = name;
        }

        /// <summary>
        /// Init FilterInfo instance without dataSource
        /// </summary>
        /// <param name="paramName">name of param</param>
        /// <param name="name">the name of row</param>
        /// <param name="dbType">the type of data type</param>
        public FilterInfo(string paramName, string name, Type dbType)
        {
            //set data type of the param.
            _dataType = dbType;
            //name of the param
            _dbParam = paramName;
            //the name of row
            _name = name;
        }

        /// <summary>
        /// Init FilterInfo instance without dataSource
        /// </summary>
        /// <param name="paramName">name of param</param>
        /// <param name="name">the name of row</param>
        /// <param name="label">the label of data row</param>
        /// <param name="dbType">the type of data type</param>
        public FilterInfo(string paramName, string name, string label, Type dbType)
        {
            //set data type of the param.
            _dataType = dbType;
            //name of the param
            _dbParam = paramName;
            //the name of row
            _name = name;
        }

        /// <summary>
        /// Init FilterInfo instance without dataSource and data type
        /// </summary>
        /// <param name="paramName">name of param</param>
        /// <param name="name">the name of row</param>
        public FilterInfo(string paramName, string name)
        {
            //name of the param
            _dbParam = paramName;
            //the name of row
            _name = name;
        }

        /// <summary>
        /// Init FilterInfo instance without dataSource and data type
        /// </summary>
        /// <param name="paramName">name of param</param>
        /// <param name="name">the name of row</param>
        /// <param name="label">the label of row</param>
        public FilterInfo(string paramName, string name, string label)
        {
            //name of the param
            _dbParam = paramName;
            //the name of row
            _name = name;
        }

        /// <summary>
        /// Init FilterInfo instance with a parameter value
        /// </summary>
        /// <param name="paramName">name of param</param>
        /// <param name="val">the value of the param</param>
        public FilterInfo(string paramName, object val)
        {
            // This is the only constructor that sets Value, so filters built with the other
            // constructors are skipped by AddFilters until Value is assigned.
            _dbParam = paramName;
            _value = val;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Get a value
        /// </summary>
        /// <typeparam name="T">return type</typeparam>
        /// <returns>an instance of type T</returns>
        public T GetValue<T>()
        {
            try
            {
                // This is a cast, not a conversion, so a boxed int read as long returns default(T)
                // instead of the number.
                return (T)_value;
            }
            catch
            {
                return default(T);
            }
        }

        /// <summary>
        /// Get a value
        /// </summary>
        /// <returns>object</returns>
        public object GetValue()
        {
            return _value;
        }

        /// <summary>
        /// Convert value to the type of the value "type"
        /// </summary>
        private void ConvertValue()
        {
            try
            {
                // When the conversion fails, the value stays as it was.
                _value = Convert.ChangeType(_value, ValueType);
            }
            catch { }
        }

        #endregion
    }
    #endregion
}
