/*
 * Integration tests that run the CyvaTor business and data-access layers against a live server,
 * through the provider registered in the constructor. Every test instance saves rows under its own
 * random last name, and Mine filters on that name, so the checks ignore other rows in the shared
 * contact table. Sessions counts the server connections before and after a call that fails, to
 * show that the failing call still closed its connection. TransactionAccess subclasses the data
 * layer to reach its protected transaction members.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Reflection;
using CyvaTor.Business;
using CyvaTor.Business.Entities;
using CyvaTor.BusinessActions;
using CyvaTor.DBAccess;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CyvaTor.Tests
{
    /// <summary>
    /// Declares no procedure names, so the procedure lookup gives an empty string for it, and the
    /// entity calls in WithoutSPNames_ThrowsAndClosesTheConnection are expected to throw
    /// EntityException.
    /// </summary>
    public class NoProcedureEntity : BaseEntity
    {
    }

    /// <summary>
    /// Adds nothing to ContactEntity, so a procedure lookup on it has to fall back to the base
    /// class's names.
    /// </summary>
    public class DerivedContactEntity : ContactEntity
    {
    }

    /// <summary>
    /// Reaches the protected transaction members of the data access layer.
    /// </summary>
    public class TransactionAccess : DBAccess.DBAccess
    {
        /// <summary>
        /// The tests expect false, with no rows kept, when any command fails, and true with every
        /// row kept when all of them succeed.
        /// </summary>
        public bool RunTogether(params DbCommand[] commands)
        {
            return ExecuteInTransaction(commands);
        }

        /// <summary>
        /// Deletes the contact inside a transaction, then rolls back; gives the rows that
        /// pContactSelect found for it between the two.
        /// </summary>
        public int DeleteThenRollback(int id)
        {
            // Both commands are bound to the same open Transaction, so the select sees the
            // uncommitted delete; the test expects 0 rows here, and the Rollback below brings the
            // row back.
            BeginTransaction();
            DbCommand delete = CreateCommand("pContactDelete");
            CreateParameter(delete, "@ID", DbType.Int32, id);
            delete.Transaction = Transaction;
            delete.ExecuteNonQuery();
            DbCommand select = CreateCommand("pContactSelect");
            CreateParameter(select, "@ID", DbType.Int32, id);
            select.Transaction = Transaction;
            int rows = GetDataTable(select).Rows.Count;
            Rollback();
            return rows;
        }
    }

    public class ContactTests
    {
        /// <summary>
        /// "T" plus the first 12 hex digits of a new GUID gives a 13-character name; xUnit makes a
        /// new instance for each test, so each test gets its own name.
        /// </summary>
        private readonly string _lastName = "T" + Guid.NewGuid().ToString("N").Substring(0, 12);

        public ContactTests()
        {
            // Maps the provider name "System.Data.SqlClient" to the stub factory, so connections
            // looked up under that name go through MySqlConnector.
            DbProviderFactories.RegisterFactory("System.Data.SqlClient", SqlClientFactory.Instance);
        }

        private ContactEntity Save(string firstName)
        {
            ContactEntity contact = new ContactEntity { Title = "Mr", FirstName = firstName, LastName = _lastName };
            // The returned entity carries the new ID and the ReturnMessage that the tests check.
            return BLBase.SaveEntity(contact);
        }

        private List<ContactEntity> Mine()
        {
            // Tests compare this order with the order of their saves, so GetAllContacts must list
            // rows in insertion order.
            return ContactActions.GetAllContacts().Where(c => c.LastName == _lastName).ToList();
        }

        /// <summary>
        /// Sessions open on the server for this user; a connection left open adds one.
        /// </summary>
        private static int Sessions()
        {
            DBAccess.DBAccess access = new DBAccess.DBAccess();
            // The count includes the connection that runs this query, so callers only compare two
            // counts taken in the same way, with <=.
            DbCommand count = access.CreateCommand("SELECT COUNT(*) FROM information_schema.PROCESSLIST", CommandType.Text);
            return Convert.ToInt32(access.GetDataTable(count).Rows[0][0]);
        }

        /// <summary>
        /// Builds an unexecuted pContactSave command on the given access object, so RunTogether can
        /// run it inside that object's transaction.
        /// </summary>
        private DbCommand SaveCommand(DBAccess.DBAccess access, string title, string firstName)
        {
            DbCommand cmd = access.CreateCommand("pContactSave");
            FilterInfo[] filters = { new FilterInfo("Title", (object)title), new FilterInfo("FirstName", (object)firstName), new FilterInfo("LastName", (object)_lastName) };
            return DBAccessBase.AddFilters(cmd, filters);
        }

        [Fact]
        public void SaveEntity_InsertsThenUpdatesTheSameRow()
        {
            ContactEntity contact = Save("Ann");
            Assert.True(contact.ID > 0);
            Assert.Equal("Contact added", contact.ReturnMessage);

            contact.Email = "ann@example.org";
            int id = contact.ID;
            // Saving again with a nonzero ID updates the same row instead of inserting a new one.
            contact = BLBase.SaveEntity(contact);
            Assert.Equal(id, contact.ID);
            Assert.Equal("Contact updated", contact.ReturnMessage);

            ContactEntity read = ContactActions.GetContactEntityById(id);
            Assert.Equal(new[] { "Mr", "Ann", _lastName, "ann@example.org" }, new[] { read.Title, read.FirstName, read.LastName, read.Email });
            Assert.Single(Mine());

            int before = Sessions();
            // A 30-character title makes the save throw; the count after it must not exceed the
            // one before, so the failing path has to close its connection.
            Assert.ThrowsAny<Exception>(() => BLBase.SaveEntity(new ContactEntity { Title = new string('T', 30), FirstName = "Ann", LastName = _lastName }));
            Assert.True(Sessions() <= before);
        }

        [Fact]
        public void GetEntity_ZeroGivesBlankEntity()
        {
            // ID 0 gives a blank entity with empty strings, not null.
            ContactEntity blank = BLBase.GetEntity<ContactEntity>(0);
            Assert.Equal(0, blank.ID);
            Assert.Equal(string.Empty, blank.FirstName);

            int before = Sessions();
            // An unknown procedure name throws, and again no session may be left open.
            Assert.ThrowsAny<Exception>(() => Mapper.GetEntity<ContactEntity>(1, "pNoSuchProcedure"));
            Assert.True(Sessions() <= before);
        }

        [Fact]
        public void GetEntities_ListsAllOrTheTopFilter()
        {
            Save("A");
            Save("B");
            Save("C");
            DataSourceCollection<ContactEntity> all = BLBase.GetEntities<ContactEntity>();
            Assert.Equal(all.List.Count, all.Count);
            // For example, 5 rows give "5 contacts".
            Assert.Equal(all.Count + " contacts", all.ResultMessage);
            Assert.Equal(new[] { "A", "B", "C" }, Mine().Select(c => c.FirstName));

            // Sort column and direction, with null as the third argument; this test's rows must
            // come back in reverse order of first name.
            DataSourceCollection<ContactEntity> sorted = BLBase.GetEntities<ContactEntity>("FirstName", "DESC", null);
            Assert.Equal(new[] { "C", "B", "A" }, sorted.List.Where(c => c.LastName == _lastName).Select(c => c.FirstName));

            // The "top" filter with 2 must give the first two rows of the unfiltered list, by ID.
            DataSourceCollection<ContactEntity> top = BLBase.GetEntities<ContactEntity>(new[] { new FilterInfo("top", 2) });
            Assert.Equal(all.List.Take(2).Select(c => c.ID), top.List.Select(c => c.ID));
        }

        [Fact]
        public void GetEntitiesPaging_FillsPagingAndEnumeratesThePage()
        {
            // Four saves make sure the page at index 1 with size 2 is full.
            for (int i = 0; i < 4; i++)
                Save("P" + i);
            List<ContactEntity> all = BLBase.GetEntities<ContactEntity>().List;

            Paging paging = new Paging();
            FilterInfo[] filters = { new FilterInfo("PageIndex", 1), new FilterInfo("PageSize", 2) };
            DataSourceCollection<ContactEntity> page = BLBase.GetEntitiesPaging<ContactEntity>(paging, filters);

            // PageIndex is zero-based: index 1 of size 2 covers rows 3 and 4 (1 * 2 + 1 = 3 to 2 *
            // 2 = 4), and TotalRec counts every row, not just the page.
            Assert.Equal(new[] { 3, 4, all.Count }, new[] { paging.BeginRec, paging.EndRec, paging.TotalRec });
            Assert.Equal(2, page.Count);
            Assert.Equal(all.Count + " contacts", page.ResultMessage);
            Assert.Equal(all.Skip(2).Take(2).Select(c => c.ID), page.Cast<ContactEntity>().Select(c => c.ID));
            // The (true, 1, 2) overload must give the same page, Skip(2).Take(2).
            Assert.Equal(all.Skip(2).Take(2).Select(c => c.ID), BLBase.GetEntities<ContactEntity>(true, 1, 2).List.Select(c => c.ID));
        }

        [Fact]
        public void DeleteEntityAndDeleteEntities_RemoveRows()
        {
            ContactEntity first = Save("D1");
            ContactEntity second = Save("D2");
            Assert.True(BLBase.DeleteEntity<ContactEntity>(first.ID));
            // An "ID" filter deletes the same way as DeleteEntity by ID.
            Assert.True(BLBase.DeleteEntities<ContactEntity>(new[] { new FilterInfo("ID", second.ID) }));
            Assert.Empty(Mine());
        }

        [Fact]
        public void ExecuteProcedure_ReturnsTheNewId()
        {
            FilterInfo[] filters = { new FilterInfo("Title", (object)"Dr"), new FilterInfo("FirstName", (object)"E"), new FilterInfo("LastName", (object)_lastName) };
            // For a save procedure, ExecuteProcedure gives back the ID of the inserted row.
            int id = BLBase.ExecuteProcedure<ContactEntity>(filters, "pContactSave");
            Assert.True(id > 0);
            Assert.Equal(id, Mine().Single().ID);

            int before = Sessions();
            // The list procedure with null filters is expected to throw without leaving a session
            // open.
            Assert.ThrowsAny<Exception>(() => BLBase.ExecuteProcedure<ContactEntity>(null, "pContactList"));
            Assert.True(Sessions() <= before);
        }

        [Fact]
        public void WithoutSPNames_ThrowsAndClosesTheConnection()
        {
            int before = Sessions();
            // Each call has no procedure to run, so it throws EntityException; the count check
            // afterwards shows that any connection opened was closed.
            Assert.Throws<Utils.EntityException<NoProcedureEntity>>(() => BLBase.GetEntities<NoProcedureEntity>());
            Assert.Throws<Utils.EntityException<NoProcedureEntity>>(() => BLBase.GetEntitiesPaging<NoProcedureEntity>(new Paging(), null));
            Assert.Throws<Utils.EntityException<NoProcedureEntity>>(() => BLBase.DeleteEntity<NoProcedureEntity>(1));
            Assert.Throws<Utils.EntityException<NoProcedureEntity>>(() => BLBase.DeleteEntities<NoProcedureEntity>(null));
            Assert.True(Sessions() <= before);
        }

        [Fact]
        public void ExecuteInTransaction_KeepsBothOrNeither()
        {
            TransactionAccess access = new TransactionAccess();
            // The second command's 30-character title fails, so the first insert must be undone as
            // well.
            Assert.False(access.RunTogether(SaveCommand(access, "Mr", "X1"), SaveCommand(access, new string('T', 30), "X2")));
            Assert.Empty(Mine());

            access = new TransactionAccess();
            Assert.True(access.RunTogether(SaveCommand(access, "Mr", "Y1"), SaveCommand(access, "Ms", "Y2")));
            // Both rows are kept, in the order the commands ran.
            Assert.Equal(new[] { "Y1", "Y2" }, Mine().Select(c => c.FirstName));
        }

        [Fact]
        public void Rollback_UndoesDelete()
        {
            ContactEntity contact = Save("R");
            Assert.Equal(0, new TransactionAccess().DeleteThenRollback(contact.ID));
            Assert.Equal("R", BLBase.GetEntity<ContactEntity>(contact.ID).FirstName);
        }

        [Fact]
        public void ConsoleProgram_PrintsEveryContact()
        {
            Save("Con");
            // Console.Out is restored in finally, so later tests keep the real console even if the
            // program throws.
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                // Loads the console application by assembly name and calls its entry point with an
                // empty argument array; that assembly must be resolvable from the test's load
                // context.
                Assembly.Load("ConsoleTestApplication").EntryPoint.Invoke(null, new object[] { new string[0] });
            }
            finally
            {
                Console.SetOut(console);
            }
            // Each contact is expected on its own line, in the form "First Name: X, Last Name: Y".
            Assert.Contains("First Name: Con, Last Name: " + _lastName + Environment.NewLine, output.ToString());
        }

        [Fact]
        public void AddFilters_PrefixesMatchesAnyCaseAndSkipsEmptyValues()
        {
            DbCommand cmd = new DBAccess.DBAccess().CreateCommand("pContactSave");
            FilterInfo[] filters = { new FilterInfo("title", (object)"Dr"), new FilterInfo("@FirstName", (object)"F"), new FilterInfo("LastName", (object)""), new FilterInfo("EmailAddress", (object)null) };
            // "title" is matched to @Title whatever its case, an existing "@" prefix is kept, and
            // an empty string or null leaves the parameter's value null.
            DBAccessBase.AddFilters(cmd, filters);
            Assert.Equal("Dr", cmd.Parameters["@Title"].Value);
            Assert.Equal("F", cmd.Parameters["@FirstName"].Value);
            Assert.Null(cmd.Parameters["@LastName"].Value);
            Assert.Null(cmd.Parameters["@EmailAddress"].Value);
        }

        [Fact]
        public void GetProcedureName_FallsBackToBaseClassOrGivesEmpty()
        {
            // DerivedContactEntity declares no names of its own, so the lookup takes
            // pContactDelete from ContactEntity.
            Assert.Equal("pContactDelete", Utils.GetProcedureName(typeof(DerivedContactEntity), Utils.ProcedureType.Delete));
            Assert.Equal(string.Empty, Utils.GetProcedureName<NoProcedureEntity>(Utils.ProcedureType.List));
        }

        [Fact]
        public void Slice_StopsAtTheEndOfTheList()
        {
            DataSourceCollection<int> numbers = new DataSourceCollection<int>(Enumerable.Range(0, 10).ToList(), 10);
            // Slice(8, 5) on 10 items is cut at the end and gives only 8 and 9.
            Assert.Equal(new[] { 8, 9 }, numbers.Slice(8, 5).List);
            Assert.Equal(2, numbers.Slice(8).Count);
            // A start past the end gives an empty list instead of throwing.
            Assert.Empty(numbers.Slice(12).List);
        }
    }
}
