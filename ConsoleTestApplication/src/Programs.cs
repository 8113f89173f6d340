using System;
using System.Collections.Generic;
using CyvaTor;
using CyvaTor.BusinessActions;
using CyvaTor.Business.Entities;

namespace ConsoleTestApplication
{
    class Programs
    {
        static void Main(string[] args)
        {
            System.Data.Common.DbProviderFactories.RegisterFactory("System.Data.SqlClient", System.Data.SqlClient.SqlClientFactory.Instance);
            // The single lookup runs before the full listing.
            GetContactItemWithID2();
            GetAllContacts();
        }

        /// <summary>
        /// This method calls the GetContactEntityById that retrieves the object from the database.
        /// </summary>
        static void GetContactItemWithID2() 
        {
            ContactActions.GetContactEntityById(2);
        }

        /// <summary>
        /// This method calls the GetAllContacts to retrieve all contacts from the database.
        /// We are writing a loop to process each item in the List received from database.
        /// </summary>
        static void GetAllContacts()
        {
            List<ContactEntity> contacts = ContactActions.GetAllContacts();
            // An empty list prints nothing, while a null list makes the foreach throw
            // NullReferenceException.
            foreach (ContactEntity contact in contacts)
            {
                // {0} and {1} take FirstName and LastName in argument order, and a null name
                // prints as empty text, so each contact always gets one line.
                Console.WriteLine("First Name: {0}, Last Name: {1}", contact.FirstName, contact.LastName);
            }
        }
    }
}
