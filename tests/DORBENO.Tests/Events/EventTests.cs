/*
 * Drives the agent's Worker one loop step at a time by reflection, on a test database seeded from
 * events.sql. After each step it checks the work item's row, the logged messages and the side
 * effects: mail files, exported folders and an external table. The constructor points the host's
 * only log sink at this instance, so Emit gathers every rendered message into _log for the
 * assertions. Each test seeds rows with Exec, places work item 1 at an event with At, runs Pass or
 * Expire, then reads a single row back with Value. Dispose takes the host down before the database
 * it was built on.
 */
using System.Reflection;
using System.Text;
using DORBENO.Core.Enums;
using DORBENO.Server;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Newtonsoft.Json;
using Serilog;
using Serilog.Core;
using Serilog.Events;

namespace DORBENO.Tests.Events;

/// <summary>The agent's other events, triggers and expiry, one pass of the Worker's loop at a time, on process E of events.sql.</summary>
public sealed class EventTests : IDisposable, ILogEventSink
{
    /// <summary>
    /// xUnit makes a new instance of the class for each test, so each test gets its own database
    /// and no rows carry over.
    /// </summary>
    private readonly TestDatabase _db = new();
    /// <summary>
    /// Rendered log messages, one per line; Emit locks on it because a sink can be called from
    /// several threads at once.
    /// </summary>
    private readonly StringBuilder _log = new();
    private readonly IHost _host;

    public EventTests()
    {
        // The logger's only sink is this instance, so everything the Worker logs reaches _log; the
        // path names the seed script for process E.
        _host = AgentHost.Build(_db, Path.Combine("Events", "events.sql"), new LoggerConfiguration().WriteTo.Sink(this).CreateLogger());
    }

    public void Emit(LogEvent logEvent)
    {
        lock (_log)
            _log.AppendLine(logEvent.RenderMessage());
    }

    public void Dispose()
    {
        _host.Dispose();
        _db.Dispose();
    }

    [Fact]
    public async Task MailEventSendsItsTemplateFilledAndMovesOn()
    {
        // A random hex GUID in the subject lets Mail pick this test's message out of the shared
        // mail directory.
        var marker = Guid.NewGuid().ToString("N");
        // The recipient list holds one address and one string that is not an address, and only the
        // address is expected in the To header; placeholders in subject and body are filled from
        // the work item, process and event.
        Exec("""
            INSERT INTO ATMail (ProcessID, EventID, ConnectionId, Recipient, [From], Reply, CC, BCC, Subject, Message, Priority, Enable)
            VALUES (1, 1, 1, 'ann@localhost;not an address', 'agent@localhost', 'desk@localhost', 'cc@localhost', '', @subject, '<p>{{workitemname}} of {{processname}} at {{eventname}}</p>', 2, 1)
            """, ("@subject", marker + " {{workitemid}}"));
        At(1);

        await Pass();

        var mail = Mail(marker);
        Assert.Contains("To: ann@localhost", mail);
        Assert.Contains("Cc: cc@localhost", mail);
        // {{workitemid}} becomes 1, the id of the work item that At inserts.
        Assert.Contains(marker + " 1", mail);
        Assert.Contains("<p>WI-1 of E at Mail</p>", mail);
        // Value joins the columns with a space, so "9 9" means event 9 with ServerRequest 9: the
        // item moved on to event 9 and is forwarded again.
        Assert.Equal("9 9", Value("SELECT EventID, ServerRequest FROM ATWorkItemReference"));
    }

    // the Code event moves on by its program's exit code: 0 forwards the work item, any other marks it in error;
    // a program writing more errors than a pipe holds is read to its end
    [Theory]
    [InlineData("/bin/sh", "-c \"exit 0\"", "9 9")]
    [InlineData("/bin/sh", "-c \"echo broken >&2; exit 3\"", "9 999")]
    [InlineData("/bin/sh", "-c \"yes broken | head -c 200000 >&2; exit 3\"", "9 999")]
    public async Task CodeEventRunsItsProgramAndMovesOnByItsExitCode(string program, string arguments, string reference)
    {
        // Program and arguments come from each case and are attached to event 2.
        Exec("INSERT INTO ATCode (EventID, ProcessID, CodeName, CodePath, CodeArgs) VALUES (2, 1, 'check', @path, @args)", ("@path", program), ("@args", arguments));
        At(2);

        // The pass runs under a 30 second WaitAsync, so a pass that never returns (for instance
        // one stuck on a full error pipe) fails with a timeout instead of hanging the run.
        await Task.Run(Pass).WaitAsync(TimeSpan.FromSeconds(30));

        Assert.Equal(reference, Value("SELECT EventID, ServerRequest FROM ATWorkItemReference"));
        // "Exit code: 3" is logged exactly when the item ends with ServerRequest 999, which is
        // both cases that exit 3.
        Assert.Equal(reference.EndsWith("999"), _log.ToString().Contains("Exit code: 3"));
    }

    [Fact]
    public async Task TimerEventHoldsTheWorkItemUntilItsTimeThenMovesItOn()
    {
        At(3);

        await Pass(); // arrival: held for the timer's minute
        // A second pass before the time is up must leave the item held at event 3, with
        // PendEventId 3.
        await Pass();
        Assert.Equal("3 3", Value("SELECT EventID, PendEventId FROM ATWorkItemReference"));
        // The expiry lies one minute after arrival, so in local time it falls between 50 and 60
        // seconds from now.
        Assert.InRange(DateTime.Parse(Value("SELECT PendExpirationTime FROM ATWorkItemReference")), DateTime.Now.AddSeconds(50), DateTime.Now.AddSeconds(60));
        // Putting the expiry a second in the past lets the next pass find the time reached without
        // waiting.
        Exec("UPDATE ATWorkItemReference SET PendExpirationTime = @time", ("@time", DateTime.Now.AddSeconds(-1))); // the minute has passed
        await Pass();

        // PendEventId is cleared to 0 and the item is forwarded to event 9.
        Assert.Equal("9 0 9", Value("SELECT EventID, PendEventId, ServerRequest FROM ATWorkItemReference"));
    }

    // Set data writes Amount, then the rule Amount > 100 sends the work item down its true or false branch
    [Theory]
    [InlineData("150", "8")]
    [InlineData("50", "9")]
    public async Task SetDataWritesTheFolderFieldAndTheRuleTakesTheBranchOfItsResult(string amount, string nextEvent)
    {
        // Every ATSetData row gets the case's amount, as text.
        Exec("UPDATE ATSetData SET Value = @amount", ("@amount", amount));
        At(4);

        await Pass(); // SetIt -> Check
        await Pass(); // Check -> Q1 (true) or Stop (false)

        // The cast reads the stored number back as an int, so it compares equal to the text the
        // case passed in.
        Assert.Equal(amount, Value("SELECT CAST(FieldValue AS int) FROM ATFieldInstanceNumber WHERE FieldID = 1 AND WorkItemID = 1"));
        // 150 > 100 is true and leads to event 8; 50 is false and leads to event 9.
        Assert.Equal(nextEvent + " 9", Value("SELECT EventID, ServerRequest FROM ATWorkItemReference"));
    }

    // with a file format its documents are written, without one every document; a document with no content (a link) is not
    [Theory]
    [InlineData(1, new[] { "a.pdf", "done.flg" })]
    [InlineData(null, new[] { "a.pdf", "b.txt", "done.flg" })]
    public async Task ExportEventWritesTheDocumentsOfItsFileFormatAndTheDoneFlag(int? fileFormat, string[] files)
    {
        // A fresh temporary folder serves as the export location and is removed at the end.
        var folder = Directory.CreateTempSubdirectory("dorbeno-export-").FullName;
        // c.pdf has only a link and no content, so it is never among the expected files; with file
        // format 1, the id of the pdf document type, b.txt is also left out.
        Exec("""
            INSERT INTO ATTemplates (Id, Name, ProcessId, TemplateTypeId) VALUES (1, 'Export', 1, 1);
            INSERT INTO ATExportEvent (EventId, TemplateId, [Order]) VALUES (7, 1, 1);
            INSERT INTO ATExportFlagTxt (Id, Name) VALUES (1, 'done.flg');
            INSERT INTO ATImportDocumentType (Id, TypeName) VALUES (1, 'pdf');
            INSERT INTO ATExportDefinition (Id, ProcessId, TemplateId, DoneFlagId, ExportFileFormatId) VALUES (1, 1, 1, 1, @fileFormat);
            INSERT INTO ATExportLocation (Id, Name) VALUES (1, @folder);
            INSERT INTO ATExportDefinition_ExportLocation (ExportDefinitionId, ExportLocationId) VALUES (1, 1);
            INSERT INTO ATDocument (DocumentName, CabinetId, WorkItemId, DocumentSize, Document, DocumentLink) VALUES
             ('a.pdf', 1, 1, 3, X'616263', NULL), ('b.txt', 1, 1, 1, X'78', NULL), ('c.pdf', 1, 1, 0, NULL, 'c.pdf')
            """, ("@folder", folder), ("@fileFormat", (object)fileFormat ?? DBNull.Value));
        At(7);

        await Pass();

        // Documents land under the location in a folder for the process name, then one for the
        // work item name: E/WI-1.
        var exported = Path.Combine(folder, "E", "WI-1");
        // Order sorts the file names, so the check does not depend on directory listing order;
        // done.flg is the flag name from ATExportFlagTxt.
        Assert.Equal(files, Directory.GetFiles(exported).Select(Path.GetFileName).Order());
        Assert.Equal("abc", File.ReadAllText(Path.Combine(exported, "a.pdf")));
        Assert.Equal("9 9", Value("SELECT EventID, ServerRequest FROM ATWorkItemReference"));
        Directory.Delete(folder, true);
    }

    [Fact]
    public async Task SendEmailTriggerOnArrivalMailsItsMessageFilledOnceAndTheQueueHoldsTheWorkItem()
    {
        var marker = Guid.NewGuid().ToString("N");
        // The arrival trigger on queue event 8 carries its mail settings as JSON, with
        // placeholders in subject and body.
        Trigger(8, ATTriggerHook.OnArrival, ATTriggerAction.SendEmail, new
        {
            ServerId = 1, From = "agent@localhost", ReplyTo = "desk@localhost", Recipients = new[] { "bob@localhost" },
            Subject = marker + " {{workitemid}}", Message = "<p>{{workitemname}} waits in queue {{queueid}}</p>"
        });
        At(8);

        await Pass();
        // The second pass must neither mail again nor move the item, which waits in queue 1 with
        // ServerRequest 0.
        await Pass();

        Assert.Equal("8 1 0", Value("SELECT EventID, QueueId, ServerRequest FROM ATWorkItemReference")); // in the queue, not polled again
        // a user forwards it (as IWorkItemReferenceRepository.ForwardWorkItemAsync): it leaves the queue without a second mail
        Exec("UPDATE ATWorkItemReference SET SourceQueueId = QueueId, QueueId = NULL, ServerRequest = 9");
        // Once forwarded, the pass moves the item to event 9 without firing the arrival trigger a
        // second time.
        await Pass();
        Assert.Equal("9 9", Value("SELECT EventID, ServerRequest FROM ATWorkItemReference"));
        // Mail uses Single, so it fails if the marker's message was sent twice.
        var mail = Mail(marker);
        Assert.Contains("To: bob@localhost", mail);
        Assert.Contains(marker + " 1", mail);
        // {{queueid}} is filled with 1, the queue the item waited in.
        Assert.Contains("<p>WI-1 waits in queue 1</p>", mail);
    }

    // the move hands the work item on from the queue event: it runs on at the event, or at the other process's Start
    [Theory]
    [InlineData(ATTriggerAction.SendToEvent, 9, "9 1 9", "9 10")]
    [InlineData(ATTriggerAction.SendToProcess, 2, "10  9", "11 9")]
    public async Task MoveTriggerOnArrivalSendsTheWorkItemOnToItsTarget(ATTriggerAction action, int target, string moved, string next)
    {
        // The payload shape follows the action: an EventId for SendToEvent, a ProcessId for
        // SendToProcess.
        Trigger(8, ATTriggerHook.OnArrival, action, action == ATTriggerAction.SendToEvent ? new { EventId = target } : new { ProcessId = target });
        At(8);

        await Pass();
        // For SendToProcess the QueueId is NULL, which Value renders as an empty string; that
        // gives the double space in "10  9".
        Assert.Equal(moved, Value("SELECT EventID, QueueId, ServerRequest FROM ATWorkItemReference"));
        // The second pass runs the item where it landed: at event 9 it stays there with
        // ServerRequest 10, and at process 2's event 10 it moves on to event 11.
        await Pass();

        Assert.Equal(next, Value("SELECT EventID, ServerRequest FROM ATWorkItemReference"));
    }

    // the rule event fails (no branch for its result): the error is written, then the on-error trigger moves the work item to process Other
    [Fact]
    public async Task MoveToProcessTriggerOnErrorSendsTheFailedWorkItemToTheOtherProcesssStart()
    {
        Exec("DELETE FROM ATEventDefinition WHERE EventID = 6"); // Check has no false branch
        // The trigger fires on error at event 5 and sends the item to process 2.
        Trigger(5, ATTriggerHook.OnError, ATTriggerAction.SendToProcess, new { ProcessId = 2 });
        At(5);

        await Pass();

        // The error row names the failing event, Check.
        Assert.Equal("Check", Value("SELECT Event FROM ATErrors"));
        // The item sits at event 10, process 2's Start, and is forwarded.
        Assert.Equal("10 9", Value("SELECT EventID, ServerRequest FROM ATWorkItemReference"));
    }

    // the trigger's query sets the folder field (inserted, then updated by the next); one whose result does not suit the field fails, is logged, and the event runs on
    [Theory]
    [InlineData(1, "SELECT 40 + @workItemId", "Amount = 41")]
    [InlineData(2, "SELECT WorkItemName FROM ATWorkItem WHERE WorkItemId = @workItemId", "Note = WI-1")]
    [InlineData(1, "SELECT 'many'", "Amount = 7")]
    public async Task AssignFolderFieldTriggerSetsTheFieldToItsQuerysResult(int fieldId, string query, string field)
    {
        // Amount starts at 7, so the first case updates an existing row and the third shows the
        // old value kept.
        Exec("INSERT INTO ATFieldInstanceNumber (FieldID, WorkItemID, FieldValue) VALUES (1, 1, 7)");
        // @workItemId in the query is bound to the work item, so for item 1 the query 40 + 1 gives
        // 41.
        Trigger(9, ATTriggerHook.OnArrival, ATTriggerAction.RunSqlQueryWithResultInFolderField, new { SqlQuery = query, ProcessId = 1, FieldId = fieldId });
        At(9);

        await Pass();

        // The query joins the field's name to whichever number or string value exists, for example
        // "Amount = 41" or "Note = WI-1".
        Assert.Equal(field, Value("""
            SELECT fd.FieldName || ' = ' || COALESCE(CAST(n.FieldValue AS int), s.FieldValue) FROM ATFieldDefinition fd
            LEFT JOIN ATFieldInstanceNumber n ON n.FieldID = fd.FieldID LEFT JOIN ATFieldInstanceString s ON s.FieldID = fd.FieldID
            WHERE fd.FieldID = @fieldId
            """, ("@fieldId", fieldId)));
        // The failure is logged only when the text "many" cannot go into the number field, which
        // leaves Amount at 7.
        Assert.Equal(field.EndsWith("= 7"), _log.ToString().Contains("Trigger processing failed for trigger type RunSqlQueryWithResultInFolderField"));
        Assert.Equal("9 10", Value("SELECT EventID, ServerRequest FROM ATWorkItemReference")); // Stop ran
    }

    [Fact]
    public async Task ExpiredPendingWorkItemRunsItsExpiryTriggers()
    {
        // The expiry trigger sends the item to event 9.
        Trigger(8, ATTriggerHook.OnExpireWorkItem, ATTriggerAction.SendToEvent, new { EventId = 9 });
        Trigger(8, ATTriggerHook.OnArrival, ATTriggerAction.SendToEvent, new { EventId = 5 }); // not on expiry
        // The item waits in queue 1 with ServerRequest 0, so only Expire acts on it here.
        Exec("INSERT INTO ATWorkItemReference (WorkItemId, EventID, QueueId, ServerRequest, Expired, Status) VALUES (1, 8, 1, 0, 0, 0)");
        // The pending row uses the same id as the reference; its times are in UTC, unlike the
        // timer test's local times.
        Exec("INSERT INTO ATPendingWorkItemReference (PendingWorkItemReferenceId, ExpirationTime) VALUES (1, @time)", ("@time", DateTime.UtcNow.AddMinutes(1)));

        await Expire(); // not yet expired
        Assert.Equal("8 0", Value("SELECT EventID, ServerRequest FROM ATWorkItemReference"));
        Exec("UPDATE ATPendingWorkItemReference SET ExpirationTime = @time", ("@time", DateTime.UtcNow.AddMinutes(-1)));
        // With the time past, the expiry trigger runs and removes the pending row.
        await Expire();

        // once: the pending work item is done
        Assert.Equal("9 9 0", Value("SELECT EventID, ServerRequest, (SELECT COUNT(*) FROM ATPendingWorkItemReference) FROM ATWorkItemReference"));
    }

    [Fact]
    public async Task ExternalTrackingWritesItsRowIntoTheDatabaseItsConnectionNames()
    {
        // A second database serves as the external target; its connection string is stored in
        // ATConnection.
        using var external = new TestDatabase();
        Exec(external, "CREATE TABLE Track (Id int IDENTITY(1,1) PRIMARY KEY, Name nvarchar(50), Amount decimal(18, 2), Note nvarchar(20))");
        // The three mappings take the work item name, a constant, and the folder field Note; each
        // value is converted to its DBDataType, so 12.346 as decimal(18, 2) becomes 12.35 and
        // "urgent" as nvarchar(3) becomes "urg".
        Exec("""
            INSERT INTO ATFieldInstanceString (FieldID, WorkItemID, FieldValue) VALUES (2, 1, 'urgent');
            INSERT INTO ATTrackingDefinition (Id, ProcessId, EventId, EventName, Enable, EnableExternal, Message) VALUES (1, 1, 9, 'Stop', '1', 1, '{{workitemid}} stopped');
            INSERT INTO ATConnection (Id, Name, Type, ConnectionString) VALUES (2, 'Tracking', 2, @external);
            INSERT INTO ATTemplates (Id, Name, ProcessId, TemplateTypeId, DbConnectionId) VALUES (1, 'External', 1, 1, 2);
            INSERT INTO ATTrackingDefinitionTemplates (TrackingDefinitionId, TemplateId, [Order]) VALUES (1, 1, 1);
            INSERT INTO ATExternalTrackingDefinition (TemplateId, DBTableName, SourceTypeId, SourceValue, DbColumnName, DBDataType) VALUES
             (1, 'Track', 1, 'workitemname', '[Name]', 'nvarchar(50)'), (1, 'Track', 3, '12.346', 'Amount', 'decimal(18, 2)'), (1, 'Track', 2, 'Note', 'Note', 'nvarchar(3)')
            """, ("@external", external.ConnectionString));
        // The tracking definition belongs to event 9, Stop, so one pass there writes both records.
        At(9);

        await Pass();

        Assert.Equal("1 stopped", Value("SELECT Message FROM ATTrackingRecord"));
        // Id is 1 because the identity column starts at 1 and only one row is written.
        Assert.Equal("1 WI-1 12.35 urg", Value(external, "SELECT Id, Name, Amount, Note FROM Track"));
    }

    // one pass of the Worker's loop over forwarded work items, and its check of expired pending ones, without its 5 s wait
    private Task Pass() => (Task<bool>)Step("ProcessWorkItemsAsync").Invoke(Worker, [ServerRequest.ForwardExistingWorkItem])!;

    /// <summary>
    /// Invokes the Worker's private pending-expiry step once; it returns a plain Task.
    /// </summary>
    private Task Expire() => (Task)Step("ProcessPendingWorkItemsAsync").Invoke(Worker, [])!;

    /// <summary>
    /// The Worker is looked up among the hosted services; Single fails if none or more than one is
    /// registered.
    /// </summary>
    private Worker Worker => _host.Services.GetServices<IHostedService>().OfType<Worker>().Single();

    /// <summary>
    /// A private instance method is found by name; if the name is wrong, GetMethod returns null,
    /// and the call through it throws NullReferenceException.
    /// </summary>
    private static MethodInfo Step(string name) => typeof(Worker).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance)!;

    // the work item at an event, forwarded to the agent
    private void At(int eventId) =>
        Exec("INSERT INTO ATWorkItemReference (WorkItemId, EventID, ServerRequest, Expired, Status) VALUES (1, @eventId, 9, 0, 0)", ("@eventId", eventId));

    /// <summary>
    /// The template is inserted first, and last_insert_rowid() links the trigger template row to
    /// it. The third statement uses last_insert_rowid() again to find that trigger template row and
    /// copy its TemplateId into the definition. The action payload is stored as JSON.
    /// </summary>
    private void Trigger(int eventId, ATTriggerHook hook, ATTriggerAction action, object triggerAction) => Exec("""
        INSERT INTO ATTemplates (Name, ProcessId, TemplateTypeId) VALUES ('Trigger', 1, 1);
        INSERT INTO ATEventTriggerTemplate (EventId, TemplateId, [Order], Enabled) VALUES (@eventId, last_insert_rowid(), 1, 1);
        INSERT INTO ATEventTriggerDefinition (ProcessId, TemplateId, TriggerName, HookId, ActionId, TriggerAction)
        SELECT 1, TemplateId, 'T', @hook, @action, @triggerAction FROM ATEventTriggerTemplate WHERE Id = last_insert_rowid()
        """, ("@eventId", eventId), ("@hook", (int)hook), ("@action", (int)action), ("@triggerAction", JsonConvert.SerializeObject(triggerAction)));

    // the message with the marker in its subject that the local SMTP server (.ci/smtp-server) received: its headers and its body decoded
    private static string Mail(string marker)
    {
        // Each file in the maildir is one message; Single requires exactly one to contain the
        // marker, and the split at the first blank line separates headers from body.
        var parts = Directory.GetFiles("/tmp/dorbeno-mail/new").Select(File.ReadAllText).Single(text => text.Contains(marker)).Split("\n\n", 2);
        // The body is base64-decoded as UTF-8 so tests can match the filled HTML as plain text.
        return parts[0] + "\n" + Encoding.UTF8.GetString(Convert.FromBase64String(parts[1]));
    }

    private void Exec(string sql, params (string Name, object Value)[] parameters) => Exec(_db, sql, parameters);

    private string Value(string sql, params (string Name, object Value)[] parameters) => Value(_db, sql, parameters);

    /// <summary>
    /// Each call opens its own connection and runs one command, so every statement is committed as
    /// soon as it runs.
    /// </summary>
    private static void Exec(TestDatabase db, string sql, params (string Name, object Value)[] parameters)
    {
        using var connection = new SqlConnection(db.ConnectionString);
        connection.Open();
        using var command = new SqlCommand(sql, connection);
        // AddWithValue infers each parameter's type from its value; a null must be passed as
        // DBNull.Value, as the export test does.
        foreach (var (name, value) in parameters)
            command.Parameters.AddWithValue(name, value);
        command.ExecuteNonQuery();
    }

    private static string Value(TestDatabase db, string sql, params (string Name, object Value)[] parameters)
    {
        using var connection = new SqlConnection(db.ConnectionString);
        connection.Open();
        using var command = new SqlCommand(sql, connection);
        foreach (var (name, value) in parameters)
            command.Parameters.AddWithValue(name, value);
        using var reader = command.ExecuteReader();
        // Exactly one row is required: the first Read must succeed and the second must fail.
        Assert.True(reader.Read());
        // Columns are joined with single spaces; a NULL column renders as an empty string.
        var row = string.Join(" ", Enumerable.Range(0, reader.FieldCount).Select(i => reader[i]));
        Assert.False(reader.Read());
        return row;
    }
}
