/*
 * Builds a fresh test database for each instance, fills it with one fixed set of rows in a single
 * batch, and then builds the service container over that database. Tests resolve services through
 * Get, change rows with Sql and read single values back with Scalar. The constants are the object
 * ids written into the seed rows, so a test's SQL or request can name the same rows. Disposing
 * releases the container and then the database it was built over.
 */
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.DependencyInjection;

namespace DORBENO.Tests.Services;

/// <summary>A database with one process "Orders" (queue Review with buttons Approve/Reject, inbox MyInbox), two work items
/// (1 free, 2 locked by bob), folder fields, a tracking record, connections; alice is in group Editors which holds the
/// rights below, bob is in no group. Ids are fixed so tests can name them.</summary>
public sealed class Seed : IDisposable
{
    /// <summary>
    /// The ids are kept as strings so they can be spliced straight into SQL text, and they are
    /// parsed with Guid.Parse where a request needs a Guid. Each one must match the id written for
    /// the same row in the constructor's batch.
    /// </summary>
    public const string Process = "A0000000-0000-0000-0000-000000000001", Editors = "C0000000-0000-0000-0000-000000000001",
        Review = "B0000000-0000-0000-0000-000000000001", Approve = "D0000000-0000-0000-0000-000000000001",
        Reject = "D0000000-0000-0000-0000-000000000002", Customer = "F0000000-0000-0000-0000-000000000001",
        Total = "F0000000-0000-0000-0000-000000000002", Color = "F0000000-0000-0000-0000-000000000003",
        Cabinet1 = "E0000000-0000-0000-0000-000000000001", Cabinet2 = "E0000000-0000-0000-0000-000000000002";

    /// <summary>
    /// Each Seed owns its own TestDatabase, so separate instances never share rows.
    /// </summary>
    public readonly TestDatabase Db = new();
    public readonly ServiceProvider Provider;

    public Seed()
    {
        // The raw interpolated string fills {Editors}, {Process} and the like from the constants
        // above. The batch goes through Sql, so foreign keys are not checked and rows may refer to
        // tables filled later in the batch. Every ATRight row names the Editors group. The user
        // "alice" gets these rights through her ATUserGroup row, and "bob", who has no such row,
        // gets none of them.
        Sql($"""
            INSERT INTO ATRightAllowRight (Id, Name) VALUES (1,'v'),(2,'e'),(10,'t'),(11,'vd'),(12,'ed'),(20,'q'),(21,'vb'),(22,'cb'),(30,'p'),(36,'tr'),(37,'n');
            INSERT INTO ATRightObjectType (Id, Name) VALUES (1,'Process'),(2,'Queue'),(3,'Button'),(4,'FolderField'),(5,'DocumentField');
            INSERT INTO ATUser (UserName, Type, ObjectId) VALUES ('alice',1,'C1000000-0000-0000-0000-000000000001'),('bob',1,'C2000000-0000-0000-0000-000000000002'),('Editors',2,'{Editors}');
            INSERT INTO ATUserGroup (ObjectId, ParentId) VALUES ('C1000000-0000-0000-0000-000000000001','{Editors}');
            INSERT INTO ATTemplateType (Id, Name) VALUES (1,'Document');
            INSERT INTO ATDocumentCabinet (CabinetID, CabinetName, TemplateTypeId, ObjectId, CreateDate, ModifyDate) VALUES
              (1,'Default',1,'{Cabinet1}','2024-01-01','2024-01-01'),(2,'Invoices',1,'{Cabinet2}','2024-01-01','2024-01-01');
            INSERT INTO ATDocumentCabinetDef (FieldID, CabinetID, FieldName, FieldSize, ObjectId, Display) VALUES (1,1,'Amount',10,'E1000000-0000-0000-0000-000000000001',1);
            INSERT INTO ATProcessDefinition (ProcessID, ProcessName, ProcessVersion, Status, ProcessType, ObjectId, DefaultDocTemplate) VALUES (1,'Orders',2,1,0,'{Process}',1);
            INSERT INTO ATProcessDocumentTemplateRight (ProcessObjectId, AllowRights, DocumentTemplateObjectid) VALUES ('{Process}',10,'{Cabinet1}'),('{Process}',10,'{Cabinet2}');
            INSERT INTO ATEventDefinition (EventID, ProcessID, EventName, EventTypeID, ProcessAtServer) VALUES (1,1,'Review',2,0),(2,1,'MyInbox',3,0),(3,1,'Start',0,0);
            INSERT INTO ATQueue (Id, Queue, EventId, ProcessId, SortType, Type, Alias, ObjectId, Signable) VALUES (1,'Review',1,1,0,0,'Rev','{Review}',1),(2,'MyInbox',2,1,0,0,NULL,'B0000000-0000-0000-0000-000000000002',0);
            INSERT INTO ATButton (Id, ButtonName, ButtonValue, ButtonIndex, QueueId, ObjectId, EventId) VALUES (1,'Approve','ok',1,1,'{Approve}',1),(2,'Reject','no',2,1,'{Reject}',1),(3,'Done','d',1,2,'D0000000-0000-0000-0000-000000000003',2);
            INSERT INTO ATWorkItem (WorkItemId, WorkItemName, Creator, Created, Priority, LockedBy, ProcessID) VALUES (1,'WI-1','alice','2024-01-01',0,NULL,1),(2,'WI-2','alice','2024-01-01',0,'bob',1);
            INSERT INTO ATWorkItemReference (WorkItemReferenceId, WorkItemId, QueueId, EventID, Expired, Status, AssignedTo, SourceUser, LastAction) VALUES
              (1,1,1,1,0,0,NULL,'bob','bob:Approve'),(2,2,1,1,0,0,NULL,NULL,NULL),(3,1,2,2,0,0,'alice',NULL,NULL);
            INSERT INTO ATFieldDefinition (FieldID, ProcessID, [Index], FieldName, DataType, InitialValue, Locked, Display, ObjectId) VALUES
              (1,1,1,'Customer',5,NULL,0,1,'{Customer}'),(2,1,2,'Total',1,NULL,0,1,'{Total}'),(3,1,3,'Color',7,'SELECT Queue FROM ATQueue ORDER BY Queue',0,1,'{Color}');
            INSERT INTO ATFieldInstanceString (FieldInstanceID, FieldID, FieldValue, WorkItemID, FieldName) VALUES (1,1,'ACME',1,'Customer');
            INSERT INTO ATTrackingDefinition (Id, ProcessId, EventId, EventName, EnableExternal, Description) VALUES (1,1,1,'Review',0,'Arrived in Review');
            INSERT INTO ATTrackingRecord (Id, TrackingDate, WorkItemId, UserName, TrackingDefinitionId, LastActionId, Message) VALUES (1,'2024-01-02',1,'alice',1,1,'approved');
            INSERT INTO ATConnection (Id, Name, Type, ConnectionString) VALUES (1,'smtp',1,'127.0.0.1:2525'),(2,'db',2,'Data Source=x.db');
            INSERT INTO ATRight (UserGuid, ObjectType, AllowRights, ObjectGuid) VALUES
              ('{Editors}',1,30,'{Process}'),('{Editors}',1,37,'{Process}'),('{Editors}',1,36,'{Process}'),
              ('{Editors}',4,1,'{Customer}'),('{Editors}',4,2,'{Customer}'),('{Editors}',4,1,'{Total}'),('{Editors}',4,1,'{Color}'),('{Editors}',4,2,'{Color}'),
              ('{Editors}',2,20,'{Review}'),('{Editors}',3,21,'{Approve}'),('{Editors}',3,22,'{Approve}'),('{Editors}',3,21,'{Reject}'),
              ('{Editors}',5,11,'E1000000-0000-0000-0000-000000000001');
            """);
        // The container is built only after the rows exist, and against the same database.
        Provider = ServiceHost.Build(Db);
    }

    /// <summary>Runs plain SQL on the database (foreign keys off, so a test adds only the rows it needs).</summary>
    public void Sql(string sql)
    {
        // Appending the option turns foreign key checks off for this connection only. Each call
        // opens its own connection and releases it on return.
        using var connection = new SqlConnection(Db.ConnectionString + ";Foreign Keys=False");
        connection.Open();
        using var command = connection.CreateCommand();
        command.CommandText = sql;
        command.ExecuteNonQuery();
    }

    /// <summary>
    /// Returns the first column of the first row as text through Convert.ToString, so a COUNT of
    /// one reads back as "1". Unlike Sql, this uses the plain connection string.
    /// </summary>
    public string Scalar(string sql)
    {
        using var connection = new SqlConnection(Db.ConnectionString);
        connection.Open();
        using var command = connection.CreateCommand();
        command.CommandText = sql;
        return Convert.ToString(command.ExecuteScalar());
    }

    /// <summary>A service as a request resolves it (one scope a call, as a web request has).</summary>
    public T Get<T>() => Provider.CreateScope().ServiceProvider.GetRequiredService<T>();

    public void Dispose()
    {
        Provider.Dispose();
        Db.Dispose();
    }
}
