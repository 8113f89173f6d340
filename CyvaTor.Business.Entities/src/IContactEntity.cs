/*
 * Declares read-write Title, FirstName, LastName and Email strings, without extending IBaseEntity.
 */
namespace CyvaTor.Business.Entities
{
    /// <summary>
    /// Contact Interface
    /// </summary>
    public interface IContactEntity
    {
        string Title { get; set; }

        string FirstName { get; set; }

        string LastName { get; set; }

        string Email { get; set; }
    }
}
