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
            //try the static BLBase GetEntity function
            return BLBase.GetEntity<ContactEntity>(id);
        }
        
        public static List<ContactEntity> GetAllContacts()
        {
            //call GetEntities without filters to get them all
            return BLBase.GetEntities<ContactEntity>().List;
        }

        private static List<ContactEntity> GetTopNContacts(int topN)
        {
            // The "top" filter caps the count at topN; how zero or negative values are treated is
            // left to GetEntities.
            FilterInfo[] filters = { new FilterInfo("top", topN) };

            //get the list using the topN filter
            return BLBase.GetEntities<ContactEntity>(filters).List;
        }
    }
}
