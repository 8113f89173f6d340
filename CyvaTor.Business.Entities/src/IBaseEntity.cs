namespace CyvaTor.Business.Entities
{
    /// <summary>
    /// Interface definition for all entities.
    /// </summary>
    public interface IBaseEntity
    {
        /// <summary>
        /// ID
        /// </summary>
        int ID { get; set; }

        /// <summary>
        /// Return Messages
        /// </summary>
        string ReturnMessage { get; set; }
    }
}
