/*
 * Seeds a fresh test database with one small workflow, its rights and one work item, then builds
 * the service container over that same database. Tests call Get to resolve services and call Exec
 * and Scalar to change or read rows directly. The Db instance is shared by the container and both
 * SQL helpers. Seeding runs before the container is built, and Dispose releases the container
 * before the database.
 */
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.DependencyInjection;

namespace DORBENO.Tests.WorkItems;

/// <summary>A small process on a fresh database: user alice in group clerks (bob in no group), process 1 (Start 1 -> Queue 2
/// "Inbox" with button Approve -> Stop 3, run by agent1), work item 1 (reference 7) in the Inbox holding document 1 of template
/// DefaultTemplate (fields Description, editable by clerks, and DocDate, view only), folder field Customer (Initech).</summary>
public sealed class World : IDisposable
{
    /// <summary>
    /// GUID strings interpolated into the seed SQL so tests can refer to the same objects. P is the
    /// process ObjectId, Button is the Approve button, Desc and Date are the two document fields,
    /// and Clerks is the group.
    /// </summary>
    public const string P = "00000000-0000-0000-0000-0000000000F1", Button = "00000000-0000-0000-0000-0000000000B1",
        Desc = "00000000-0000-0000-0000-0000000000D1", Date = "00000000-0000-0000-0000-0000000000D2", Clerks = "00000000-0000-0000-0000-0000000000C1";

    /// <summary>
    /// The field initializer runs before the constructor body, so Db and its connection string
    /// exist when the seed calls Exec.
    /// </summary>
    public readonly TestDatabase Db = new();
    public readonly ServiceProvider Services;

    public World()
    {
        // Rights go only to the clerks group, so alice holds them through her ATUserGroup row and
        // bob holds none. Description gets rights 11 and 12 while DocDate gets only 11; that
        // difference is what makes Description editable and DocDate view only. The folder field
        // rights point at the Customer ObjectId in ATFieldDefinition. The whole seed runs as a
        // single batch on one connection.
        Exec($@"
INSERT INTO ATUser (UserName, ObjectId) VALUES ('alice', '00000000-0000-0000-0000-0000000000A1'), ('bob', '00000000-0000-0000-0000-0000000000A2'), ('clerks', '{Clerks}');
INSERT INTO ATUserGroup (ObjectId, ParentId) VALUES ('00000000-0000-0000-0000-0000000000A1', '{Clerks}');
INSERT INTO ATRightObjectType (Id, Name) VALUES (1, 'Process'), (3, 'Button'), (4, 'FolderField'), (5, 'DocumentField');
INSERT INTO ATRightAllowRight (Id) VALUES (1), (2), (11), (12), (22), (31), (32), (33), (34), (38);
INSERT INTO ATRight (UserGuid, ObjectType, AllowRights, ObjectGuid) VALUES
 ('{Clerks}', 1, 31, '{P}'), ('{Clerks}', 1, 32, '{P}'), ('{Clerks}', 1, 33, '{P}'), ('{Clerks}', 1, 34, '{P}'), ('{Clerks}', 1, 38, '{P}'),
 ('{Clerks}', 3, 22, '{Button}'), ('{Clerks}', 4, 1, '00000000-0000-0000-0000-0000000000FF'), ('{Clerks}', 4, 2, '00000000-0000-0000-0000-0000000000FF'),
 ('{Clerks}', 5, 11, '{Desc}'), ('{Clerks}', 5, 12, '{Desc}'), ('{Clerks}', 5, 11, '{Date}');
INSERT INTO ATTemplateType (Id, Name) VALUES (1, 'Document');
INSERT INTO ATDocumenctReviewStatus (Id, Name) VALUES (1, 'New'), (10, 'Deleted');
INSERT INTO ATDocumentCabinetFiledType (Id, Name) VALUES (1, 'Boolean'), (2, 'Integer'), (3, 'Number'), (4, 'Date'), (5, 'String');
INSERT INTO ATDocumentCabinet (CabinetID, CabinetName, CabinetDescription, ObjectId) VALUES (1, 'DefaultTemplate', 'Default', '00000000-0000-0000-0000-0000000000CA');
INSERT INTO ATDocumentCabinetDef (FieldID, CabinetID, FieldName, FieldDataType, FieldDataTypeId, FieldSize, ObjectId) VALUES
 (1, 1, 'Description', 'String', 5, 255, '{Desc}'), (2, 1, 'DocDate', 'Date', 4, 0, '{Date}');
INSERT INTO ATEventType (Id, Description) VALUES (0, 'Start'), (1, 'Stop'), (2, 'Queue'), (3, 'User');
INSERT INTO ATServer (HostName) VALUES ('agent1');
INSERT INTO ATProcessDefinition (ProcessID, ProcessName, ProcessVersion, Status, ProcessType, ObjectId) VALUES (1, 'Orders', 1, 1, 0, '{P}');
INSERT INTO ATEventDefinition (EventID, ProcessID, EventName, EventTypeID, Server, ProcessAtServer, NextEventID) VALUES
 (1, 1, 'Start', 0, 'agent1', 1, 2), (2, 1, 'Inbox', 2, 'agent1', 1, 3), (3, 1, 'Stop', 1, 'agent1', 1, NULL);
INSERT INTO ATQueue (Id, Queue, EventId, ProcessId, SortType, Type, ObjectId, Signable) VALUES (1, 'Inbox', 2, 1, 0, 0, '00000000-0000-0000-0000-0000000000E1', 0);
INSERT INTO ATButton (Id, ButtonName, ButtonValue, ButtonIndex, QueueId, ObjectId, EventId) VALUES (1, 'Approve', 'Approve', 0, 1, '{Button}', 2);
INSERT INTO ATFieldDefinition (FieldID, ProcessID, FieldName, DataType, Locked, Display, ObjectId) VALUES (1, 1, 'Customer', 5, 0, 1, '00000000-0000-0000-0000-0000000000FF');
INSERT INTO ATWorkItem (WorkItemId, WorkItemName, Creator, Created, Priority, ProcessID) VALUES (1, 'Order 1', 'alice', '2024-01-02 10:00:00', 50, 1);
INSERT INTO ATWorkItemReference (WorkItemReferenceId, WorkItemId, QueueId, EventID, Expired, ServerRequest, Status, AssignedTo, LastAction) VALUES (7, 1, 1, 2, 0, 0, 0, 'alice', 'bob:Send');
INSERT INTO ATFieldInstanceString (FieldID, FieldValue, WorkItemID, FieldName) VALUES (1, 'Initech', 1, 'Customer');
INSERT INTO ATDocument (DocumentId, DocumentName, CabinetId, WorkItemId, DocumentSize, DisplayOrder, Document) VALUES (1, 'scan.pdf', 1, 1, 5, 1, X'255044462D');
INSERT INTO ATD_DefaultTemplate (InstanceID, DocumentID, Description, DocDate) VALUES (1, 1, 'first', '2024-01-02');");
        // Built only after the seed, over the same Db, so services resolved later work against
        // these rows.
        Services = ServiceHost.Build(Db);
    }

    /// <summary>
    /// Each call creates a new scope, so two Get calls never share a scoped service instance.
    /// </summary>
    public T Get<T>() => Services.CreateScope().ServiceProvider.GetRequiredService<T>();

    /// <summary>
    /// Opens a new connection for each call, and the using declaration closes it when the method
    /// returns.
    /// </summary>
    public void Exec(string sql)
    {
        using var connection = new SqlConnection(Db.ConnectionString);
        connection.Open();
        new SqlCommand(sql, connection).ExecuteNonQuery();
    }

    /// <summary>
    /// Returns the first column of the first row. The result is null when no row comes back and
    /// DBNull.Value when that column is SQL NULL.
    /// </summary>
    public object Scalar(string sql)
    {
        using var connection = new SqlConnection(Db.ConnectionString);
        connection.Open();
        return new SqlCommand(sql, connection).ExecuteScalar();
    }

    /// <summary>
    /// The container is disposed first so that services are finished with the database before Db
    /// tears it down.
    /// </summary>
    public void Dispose()
    {
        Services.Dispose();
        Db.Dispose();
    }
}
