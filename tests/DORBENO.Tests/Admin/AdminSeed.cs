/*
 * Seeds the admin and importer test databases with fixed rows and reads results back, all through
 * raw SQL. Tests concatenate the constant batches and pass them to Sql, which opens a fresh
 * connection for each call. Later rows point at earlier ones by the identity values an empty
 * database gives in insert order, such as ProcessID 2 for the second Billing row.
 */
using Microsoft.Data.SqlClient;

namespace DORBENO.Tests.Admin;

/// <summary>Rows the admin and importer tests start from, written with plain SQL.</summary>
internal static class AdminSeed
{
    /// <summary>
    /// AGENT is the host that the schedule, event and server seeds refer to.
    /// </summary>
    public const string AgentRow = "INSERT INTO ATServer (HostName, Status) VALUES ('AGENT', 'Stopped');";

    public const string ScheduleTypes = @"
        INSERT INTO ATScheduleStatusType (StatusId, StatusName) VALUES (1, 'Idle'), (2, 'Running'), (3, 'Completed');
        INSERT INTO ATScheduleType (ScheduleTypeName) VALUES ('OneTime'), ('Recurring');
        INSERT INTO ATTaskType (TaskTypeName) VALUES ('FileExecute'), ('SqlScript'), ('Email');
        INSERT INTO ATTaskActionType (ActionName) VALUES ('Continue'), ('Stop');";

    // process 'Billing' in two versions, its Start event (version 2) at the agent AGENT, two document cabinets
    public const string Process = @"
        INSERT INTO ATUser (UserName, ObjectId) VALUES ('importer', NEWID());
        INSERT INTO ATTemplateType (Name) VALUES ('Default');
        INSERT INTO ATDocumentCabinet (CabinetName) VALUES ('Invoices'), ('Contracts');
        INSERT INTO ATEventType (Description, ShortName) VALUES ('Start', 'Start');
        INSERT INTO ATProcessDefinition (ProcessName, ProcessVersion, Status, ProcessType, ObjectId) VALUES ('Billing', 1, 1, 0, NEWID()), ('Billing', 2, 1, 0, NEWID());
        INSERT INTO ATEventDefinition (ProcessID, EventName, EventTypeID, Server, ProcessAtServer) VALUES (2, 'Start', 1, 'AGENT', 1);";

    /// <summary>
    /// Runs one batch with its named parameters bound by AddWithValue. It returns the first result
    /// set's rows as arrays in column order, with DBNull where a value is SQL null. A batch of
    /// inserts alone gives an empty list.
    /// </summary>
    public static List<object[]> Sql(TestDatabase db, string sql, params (string Name, object Value)[] parameters)
    {
        using var connection = new SqlConnection(db.ConnectionString);
        connection.Open();
        using var command = new SqlCommand(sql, connection);
        foreach (var (name, value) in parameters)
            command.Parameters.AddWithValue(name, value);
        using var reader = command.ExecuteReader();
        var rows = new List<object[]>();
        while (reader.Read())
        {
            var row = new object[reader.FieldCount];
            reader.GetValues(row);
            rows.Add(row);
        }
        return rows;
    }
}
