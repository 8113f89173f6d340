/*
 * Contact record with title, first name, last name and email, each backed by a field that starts
 * empty and tagged with its MapField column name; its SPNames names come in list, select, save,
 * delete order.
 */
namespace CyvaTor.Business.Entities
{
	/// <summary>
	/// Contact entity
	/// </summary>
	[SPNames("pContactList", "pContactSelect", "pContactSave", "pContactDelete")]
	public class ContactEntity : BaseEntity, IContactEntity
	{
        private string _title = string.Empty;

        [MapField("Title")]
        public string Title
		{
			get { return _title; }
			set { _title = value; }
		}

        private string _firstName = string.Empty;

        [MapField("FirstName")]
        public string FirstName
		{
			get { return _firstName; }
			set { _firstName = value; }
		}

        private string _lastName = string.Empty;

        [MapField("LastName")]
        public string LastName
		{
			get { return _lastName; }
			set { _lastName = value; }
		}

        private string _email = string.Empty;

        /// <summary>
        /// Email maps to the EmailAddress column, not one named Email.
        /// </summary>
        [MapField("EmailAddress")]
		public string Email
		{
			get { return _email; }
			set { _email = value; }
		}
	}
}
