using System.Linq;
using CyvaTor.Business.Entities;
using CyvaTor.DBAccess;

namespace CyvaTor.Business
{
    /// <summary>
    /// Every member is a static pass-through to DBAccessBase, so connection handling, errors and
    /// the meaning of each filter are set by that layer, not here.
    /// </summary>
    public class BLBase
    {
        /// <summary>
        /// Returns a list of entities of the <typeparamref name="T"/> type
        /// </summary>
        /// <typeparam name="T">any entity class that derives from IBaseEntity</typeparam>
        /// <param name="filters">array of <see cref="FilterInfo"/> to filter db records</param>
        /// <returns>a <see cref="DataSourceCollection{T}"/> from the given entities</returns>
        public static DataSourceCollection<T> GetEntities<T>(FilterInfo[] filters) where T : IBaseEntity
        {
            // An empty stored procedure name is the signal for a select all over the filtered
            // records.
            return GetEntities<T>(filters, string.Empty);
        }
        /// <summary>
        /// Returns a list of entities of the <typeparamref name="T"/> type
        /// </summary>
        /// <typeparam name="T">any entity class that derives from IBaseEntity</typeparam>
        /// <param name="filters">array of <see cref="FilterInfo"/> to filter db records</param>
        /// <param name="spName">Stored Procedure name, if it's empty, the method will assume it's a select all</param>
        /// <returns>a <see cref="DataSourceCollection{T}"/> from the given entities</returns>
        public static DataSourceCollection<T> GetEntities<T>(FilterInfo[] filters, string spName) where T : IBaseEntity
        {
            return DBAccessBase.GetEntities<T>(filters, spName);
        }
        /// <summary>
        /// Returns a list of entities of the <typeparamref name="T"/> type
        /// </summary>
        /// <typeparam name="T">any entity class that derives from IBaseEntity</typeparam>
        /// <param name="filters">array of <see cref="FilterInfo"/> to filter db records</param>
        /// <returns>a <see cref="DataSourceCollection{T}"/> from the given entities</returns>
        public static DataSourceCollection<T> GetEntities<T>(bool allowPaging, int page, int pageSize, FilterInfo[] filters) where T : IBaseEntity
        {
            // With allowPaging, page and pageSize go to the procedure as its PageIndex and PageSize
            // parameters and only that page comes back; without it, every matching record does.
            if (allowPaging)
                return GetEntitiesPaging<T>(new Paging(), (filters ?? new FilterInfo[0]).Concat(new[] { new FilterInfo("PageIndex", page), new FilterInfo("PageSize", pageSize) }).ToArray());
            return GetEntities<T>(filters, string.Empty);
        }
        /// <summary>
        /// The only listing call that actually forwards paging; it always passes an empty stored
        /// procedure name, so a select all is used under the paging settings.
        /// </summary>
        public static DataSourceCollection<T> GetEntitiesPaging<T>(Paging paging, FilterInfo[] filters) where T : IBaseEntity
        {
            return DBAccessBase.GetEntitiesPaging<T>(paging, filters, string.Empty);
        }

        public static DataSourceCollection<T> GetEntities<T>(bool allowPaging, int page, int pageSize) where T : IBaseEntity
        {
            // Passes an empty filter array rather than null, so only the paging arguments apply.
            return GetEntities<T>(allowPaging, page, pageSize, new FilterInfo[] { });
        }
        /// <summary>
        /// Returns a list of entities of the <typeparamref name="T"/> type
        /// </summary>
        /// <typeparam name="T">any entity class that derives from IBaseEntity</typeparam>
        /// <param name="filters">array of <see cref="FilterInfo"/> to filter db records</param>
        /// <returns>a <see cref="DataSourceCollection{T}"/> from the given entities</returns>
        public static DataSourceCollection<T> GetEntities<T>(string sortField, string sortDirection, FilterInfo[] filters) where T : IBaseEntity
        {
            return GetEntities<T>(sortField, sortDirection, filters, string.Empty);
        }
        /// <summary>
        /// Returns a list of entities of the <typeparamref name="T"/> type
        /// </summary>
        /// <typeparam name="T">any entity class that derives from IBaseEntity</typeparam>
        /// <param name="filters">array of <see cref="FilterInfo"/> to filter db records</param>
        /// <param name="spName">Stored Procedure name, if it's empty, the method will assume it's a select all</param>
        /// <returns>a <see cref="DataSourceCollection{T}"/> from the given entities</returns>
        public static DataSourceCollection<T> GetEntities<T>(string sortField, string sortDirection, FilterInfo[] filters, string spName) where T : IBaseEntity
        {
            return DBAccessBase.GetEntities<T>(sortField, sortDirection, filters, spName);
        }
        /// <summary>
        /// Returns a list of entities for the <typeparamref name="T"/> type
        /// </summary>
        /// <typeparam name="T">any entity class that derives from IBaseEntity</typeparam>
        /// <returns>a <see cref="DataSourceCollection{T}"/> from the given entities</returns>
        public static DataSourceCollection<T> GetEntities<T>() where T : IBaseEntity
        {
            // Uses an empty filter array, not null, so no filter is applied and all records are
            // returned.
            return GetEntities<T>(new FilterInfo[] { });
        }
        /// <summary>
        /// Returns an entity of the <typeparamref name="T"/> type
        /// </summary>
        /// <typeparam name="T">any entity class that derives from IBaseEntity</typeparam>
        /// <param name="id">Entity Identifier <i>(Usually the primary key)</i></param>
        /// <returns>an Entity of <typeparamref name="T"/> type</returns>
        public static T GetEntity<T>(int id) where T : IBaseEntity
        {
            return DBAccessBase.GetEntity<T>(id);
        }
        /// <summary>
        /// Saves an entity
        /// </summary>
        /// <typeparam name="T">any entity class that derives from IBaseEntity</typeparam>
        /// <param name="entity">Entity to save, must derive from IBaseEntity</param>
        public static T SaveEntity<T>(T entity) where T : IBaseEntity
        {
            // Returns the entity given back by the data access layer, so callers should use the
            // returned instance, which may carry values set on save.
            return DBAccessBase.SaveEntity(entity);
        }
        /// <summary>
        /// Removes a record in the database
        /// </summary>
        /// <typeparam name="T">any entity class that derives from IBaseEntity</typeparam>
        /// <param name="id">Entity Identifier <i>(Usually the primary key)</i></param>
        public static bool DeleteEntity<T>(int id) where T : IBaseEntity
        {
            return DBAccessBase.DeleteEntity<T>(id);
        }
        /// <summary>
        /// Every record matching the filters is removed, so an empty filter array may delete all
        /// records of the type depending on the data access layer.
        /// </summary>
        public static bool DeleteEntities<T>(FilterInfo[] filters) where T : IBaseEntity
        {
            return DBAccessBase.DeleteEntities<T>(filters);
        }
        /// <summary>
        /// Executes a stored procedure
        /// </summary>
        /// <typeparam name="T">any entity class that derives from IBaseEntity</typeparam>
        /// <param name="filters">filters</param>
        /// <param name="spName">name of the stored procedure to execute</param>
        public static int ExecuteProcedure<T>(FilterInfo[] filters, string spName) where T : IBaseEntity
        {
            // The returned int is whatever the data access layer reports for the procedure call.
            return DBAccessBase.ExecuteProcedure<T>(filters, spName);
        }
    }
}
