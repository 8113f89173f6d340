using System;
using System.Data.Common;
using System.Data;
using System.Reflection;
using System.Collections.Generic;
using CyvaTor.Business.Entities;
namespace CyvaTor.DBAccess
{

    /// <summary>
    /// Mapper
    /// </summary>
    public static class Mapper
    {
        /// <summary>
        /// Get map fields
        /// </summary>
        /// <param name="type"></param>
        /// <param name="fields"></param>
       private static void GetMapFields(Type type, ref Dictionary<MapFieldAttribute, PropertyInfo> fields)
        {
            // Only public properties are scanned, and only the first MapFieldAttribute on each
            // property counts.
            PropertyInfo[] pros = type.GetProperties();
            foreach (PropertyInfo pro in pros)
            {
                object[] myAttributes = pro.GetCustomAttributes(typeof(MapFieldAttribute), false);
                if (myAttributes.Length > 0)
                {
                    MapFieldAttribute fdAttr = myAttributes[0] as MapFieldAttribute;
                    // Subclass properties are scanned first, so when an attribute key is already
                    // present, the derived class's property is kept over the base one.
                    if (fdAttr != null && !fields.ContainsKey(fdAttr))
                    {
                        fields.Add(fdAttr, pro);
                    }
                }
            }

            // Walks up the inheritance chain until it reaches a non-class base or none at all;
            // GetProperties already returns inherited public properties, so the recursion only
            // adds keys not found yet.
            if (type.BaseType != null && type.BaseType.IsClass)
                GetMapFields(type.BaseType, ref fields);
        }

        /// <summary>
        /// Get entity map fields
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
       private static Dictionary<MapFieldAttribute, PropertyInfo> GetMapFields(Type type)
        {
            Dictionary<MapFieldAttribute, PropertyInfo> pFields = new Dictionary<MapFieldAttribute, PropertyInfo>();
            GetMapFields(type, ref pFields);
            return pFields;
        }

        /// <summary>
        /// Get BusinessEntity from single row data
        /// </summary>
        /// <typeparam name="entityType"></typeparam>
        /// <param name="id"></param>
        /// <param name="spName"></param>
        /// <returns></returns>
        public static entityType GetEntity<entityType>(int id, string spName)
        {
            //create instance of BusinessEntity
            entityType retObj = Activator.CreateInstance<entityType>();
            //Our DataAccess class used for manage database and return data from database
            DBAccess access = new DBAccess();
            try
            {
                //create Command with spName
                DbCommand cmd = access.CreateCommand(spName);
                //all procedure that used with mapper class should have ID as input parameter
                access.CreateParameter(cmd, "@ID", DbType.Int32, id);
                //get DataTable of the one entity
                DataTable dt = access.GetDataTable(cmd);

                //check if the table has rows
                if (dt.Rows.Count > 0)
                {
                    //get only first row  
                    DataRow dr = dt.Rows[0];
                    //get a map of fields that have MapField property attribute
                    Dictionary<MapFieldAttribute, PropertyInfo> pFields = GetMapFields(retObj.GetType());
                    //loop on map fields
                    foreach (KeyValuePair<MapFieldAttribute, PropertyInfo> pField in pFields)
                    {
                        //check in select contain colomns or not
                        if (dr.Table.Columns.Contains(pField.Key.DbField)
                            && dr[pField.Key.DbField] != null
                            && !Convert.IsDBNull(dr[pField.Key.DbField]))
                            // set value of property
                            pField.Value.SetValue(retObj, dr[pField.Key.DbField], null);
                    }
                }
                //get the message of store procedure
                try
                {
                    // ReturnMessage is read after the reader has been loaded and closed, so output
                    // parameter values are available by this point.
                    PropertyInfo prop = retObj.GetType().GetProperty("ReturnMessage");
                    if (prop != null)
                        if (cmd.Parameters.Contains("@ReturnMessage"))
                            prop.SetValue(retObj, cmd.Parameters["@ReturnMessage"].Value.ToString(), null);
                }
                catch
                {
                }
            }
            finally
            {
                //Close the connection
                access.CloseConnection();
            }

            // If the procedure returns no rows, this is a freshly constructed entity with default
            // values, not null.
            return retObj;
        }


        /// <summary>
        /// Get map fields
        /// </summary>
        /// <param name="type">entity type</param>
        /// <param name="reader">sql data coming from database</param>
        /// <param name="fields">out  reference of the fields</param>
        private static void GetMapFields(Type type, DbDataReader reader, ref Dictionary<int, PropertyInfo> fields)
        {
            //Raed business entity properties
            PropertyInfo[] pros = type.GetProperties();
            //Loop through number of fields
            for (int i = 0; i < reader.FieldCount; i++)
            {
                //loop through properties of business entity
                foreach (PropertyInfo pro in pros)
                {
                    //Get type of Map attribute
                    object[] myAttributes = pro.GetCustomAttributes(typeof(MapFieldAttribute), false);
                    // For each reader column, only the first matching property gets bound, and a
                    // column index is never bound twice.
                    if (myAttributes.Length > 0)
                    {
                        MapFieldAttribute fdAttr = myAttributes[0] as MapFieldAttribute;
                        //Compare name of field with the properties name
                        if (fdAttr != null
                            && fdAttr.DbField == reader.GetName(i)
                            && !fields.ContainsKey(i))
                        {
                            // The break stops the search for this column once a property is found,
                            // so a second property mapped to the same DbField name is ignored.
                            fields.Add(i, pro);
                            break;
                        }
                    }
                }
            }

            // Base types are searched again for columns still unbound; GetProperties already
            // includes inherited public members, so usually nothing new gets added.
            if (type.BaseType != null && type.BaseType.IsClass)
                GetMapFields(type.BaseType, reader, ref fields);
        }

        /// <summary>
        /// Get map fields
        /// </summary>
        /// <param name="type">entity type</param>
        /// <param name="reader">sql data coming from database</param>
        private static Dictionary<int, PropertyInfo> GetMapFields(Type type, DbDataReader reader)
        {
            // Maps are keyed by column ordinal, so they only fit the result set the reader is
            // positioned on right now.
            Dictionary<int, PropertyInfo> pFields = new Dictionary<int, PropertyInfo>();
            GetMapFields(type, reader, ref pFields);
            return pFields;
        }

        /// <summary>
        /// Get BusinessEntity from sql reader
        /// </summary>
        /// <typeparam name="T">generic entity object</typeparam>
        /// <param name="reader">sql data coming from database</param>
        /// <param name="count">out to return count of rows from entity list</param>
        public static List<T> GetEntities<T>(DbDataReader reader, ref int count)
        {
           // count is incremented rather than reset, so the caller's starting value is added to
           // the row count unless a second result set overrides it.
           List<T> list = new List<T>();
            
            // A throwaway instance supplies the runtime type for the column map; T needs a public
            // parameterless constructor.
            T instance = Activator.CreateInstance<T>();
           //Get minimize collection of fields without extra collection of fields from base class
           Dictionary<int, PropertyInfo> pFields  = GetMapFields(instance.GetType(), reader);
           
             //Loop throuh entity objects
            while (reader.Read())
            {
                // Counts rows in the first result set. Example: with 3 rows and a starting value
                // of 0, the count is 3 unless a second result set follows.
                count++;
                //Create a new instance of object
                T selObj = Activator.CreateInstance<T>();
                //Loop through entity properties
                foreach (KeyValuePair<int, PropertyInfo> pField in pFields)
                {
                    // DBNull columns are skipped, so the property keeps its constructor default.
                    if (!Convert.IsDBNull(reader.GetValue(pField.Key)))
                        //no need to cast type because set value will do a type cast 
                        //when it invokes with ValueType
                        pField.Value.SetValue(selObj, reader.GetValue(pField.Key),null);
                }

                //add object in collection
                list.Add(selObj);
            }

            //to get count of that query , usually used with paging
            if (reader.NextResult()) 
            {
                // A second result set is read as a total count from column 0 of its first row;
                // this replaces the counted value, for example 3 read rows with a total of 120
                // gives 120.
                reader.Read();
               count = reader.GetInt32(0);
            }
           
            return list;

        }

        /// <summary>
        /// Get paging fields from sql reader mapped to Paging class
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="reader">sql data coming from database</param>
        /// <param name="paging">out to return entity list paging</param>
        /// <returns></returns>
       public static List<T> GetEntitiesPaging<T>(DbDataReader reader, ref Paging paging)
        {
            // The procedure must return the paging row first, with begin, end and total as int in
            // columns 0 to 2, and the entity rows in the next result set.
            List<T> list = new List<T>();

            //Get paging data from DbDataReader
            while (reader.Read())
            {
                // The direct cast to int throws if the column is not Int32, for example a bigint
                // total.
                paging.BeginRec = (int)reader.GetValue(0);
                paging.EndRec = (int)reader.GetValue(1);
                // If several paging rows come back, the last one wins; if none come back, paging
                // keeps the values it was passed.
                paging.TotalRec = (int)reader.GetValue(2);
            }

            //Move next to read select query 
            if (reader.NextResult())
            {
                //get instance of generic object
                T instance = Activator.CreateInstance<T>();
                //Get minimize collection of fields without extra collection of fields from base class
                Dictionary<int, PropertyInfo> pFields = GetMapFields(instance.GetType(), reader);

                //Loop throuh entity objects
                while (reader.Read())
                {
                    //Create a new instance of object
                    T selObj = Activator.CreateInstance<T>();
                    //Loop through entity properties
                    foreach (KeyValuePair<int, PropertyInfo> pField in pFields)
                    {
                        if (!Convert.IsDBNull(reader.GetValue(pField.Key)))
                            //no need to cast type because set value will do a type cast 
                            //when it invokes with ValueType
                            pField.Value.SetValue(selObj, reader.GetValue(pField.Key), null);
                    }

                    //add object in collection
                    list.Add(selObj);
                }
            }

            // When there is no second result set, the list is empty but the paging values are
            // still filled in.
            return list;
        }
    }
}
