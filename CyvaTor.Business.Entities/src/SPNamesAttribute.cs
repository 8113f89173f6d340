/*
 * Class-level attribute holding list, select, save and delete procedure names, readable only and
 * set through its constructors.
 */
using System;

namespace CyvaTor.Business.Entities
{
	/// <summary>
	/// SP Names for the entity.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class SPNamesAttribute : Attribute
	{
		/// <summary>
		/// Each name starts empty, so any name a constructor omits reads as an empty string, not
		/// null.
		/// </summary>
		private string _select = string.Empty;
		private string _list = string.Empty;
		private string _save = string.Empty;
		private string _delete = string.Empty;

		public string SelectProcedure
		{
			get { return _select; }
		}

		public string ListProcedure
		{
			get { return _list; }
		}

		public string SaveProcedure
		{
			get { return _save; }
		}

		public string DeleteProcedure
		{
			get { return _delete; }
		}

		public SPNamesAttribute(string spList, string spSelect, string spSave, string spDelete)
		{
			_list = spList;
			_select = spSelect;
			_save = spSave;
			_delete = spDelete;
		}

		/// <summary>
		/// Shorter constructors drop names from the end, so SPNames("x") sets only ListProcedure to
		/// x.
		/// </summary>
		public SPNamesAttribute(string spList, string spSelect, string spSave)
		{
			_list = spList;
			_select = spSelect;
			_save = spSave;
		}

		public SPNamesAttribute(string spList, string spSelect)
		{
			_list = spList;
			_select = spSelect;
		}

		public SPNamesAttribute(string spList)
		{
			_list = spList;
		}
	}
}
