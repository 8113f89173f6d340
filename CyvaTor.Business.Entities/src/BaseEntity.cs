/*
 * Holds an integer ID, starting at 0, and a return message, starting empty, each tagged with its
 * MapField column name.
 */
namespace CyvaTor.Business.Entities
{
	/// <summary>
	/// Base for all entities.
	/// </summary>
	public class BaseEntity : IBaseEntity
	{
		private int _id = 0;

		[MapField("id")]
		public int ID
		{
			get { return _id; }
			set { _id = value; }
		}

		private string _returnMessage = string.Empty;

		[MapField("ReturnMessage")]
		public string ReturnMessage
		{
			get { return _returnMessage; }
			set { _returnMessage = value; }
		}
	}
}
