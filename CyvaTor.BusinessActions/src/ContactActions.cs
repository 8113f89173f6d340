using System.Collections.Generic;

using CyvaTor.Business;
using CyvaTor.Business.Entities;
using CyvaTor.DBAccess;

namespace CyvaTor.BusinessActions
{
    public class ContactActions
    {
        public static ContactEntity GetContactEntityById(int id)
        {
            // Stays null if GetEntity returns null for an unknown id.
            ContactEntity entity = null;

            //try the static BLBase GetEntity function
            entity = BLBase.GetEntity<ContactEntity>(id);

            return entity;
        }
        
        public static List<ContactEntity> GetAllContacts()
        {
            // This empty list is replaced by the GetEntities result, so an empty return depends
            // only on that call.
            List<ContactEntity> list = new List<ContactEntity>();

            //call GetEntities without filters to get them all
            list = BLBase.GetEntities<ContactEntity>().List;

            return list;
        }

        private static List<ContactEntity> GetTopNContacts(int topN)
        {
            // The "top" filter caps the count at topN; how zero or negative values are treated is
            // left to GetEntities.
            FilterInfo[] filters = { new FilterInfo("top", topN) };

            //get the list using the topN filter
            List<ContactEntity> list = BLBase.GetEntities<ContactEntity>(filters).List;

            return list;
        }
    }
}
