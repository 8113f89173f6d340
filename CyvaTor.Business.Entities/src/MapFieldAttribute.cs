using System;

namespace CyvaTor.Business.Entities
{
	/// <summary>
	/// Matches a database field to the entity property
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class MapFieldAttribute : Attribute
	{
		private string _dbField = string.Empty;

		/// <summary>
		/// Database column name for the marked property.
		/// </summary>
		public string DbField
		{
			get { return _dbField; }
		}

		/// <summary>
		/// The name is stored as given and cannot be changed later.
		/// </summary>
		public MapFieldAttribute(string fieldName)
		{
			_dbField = fieldName;
		}
	}
}
