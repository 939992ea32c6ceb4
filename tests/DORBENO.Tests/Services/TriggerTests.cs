/*
 * Each test gets its own seeded database. The constructor removes the MyInbox reference, binds
 * template 1 to event 1 (Review), and gives connection 1 login values. Trigger adds one definition
 * row for that template with a hook, an action and its JSON settings. Tests then open or forward
 * work item 1 and check the rows or the mail the trigger produced. The message tests instead call
 * IMessageProcessor directly and compare the filled text.
 */
using System.Text;
using DORBENO.Core.Enums;
using DORBENO.Core.Helpers;
using DORBENO.Core.Models;
using DORBENO.Core.Models.Request;
using DORBENO.Core.Services;

namespace DORBENO.Tests.Services;

/// <summary>Message templates, and the trigger processors the Services register, run where WorkItemService calls them:
/// triggers of the Review event (template 1) on opening (lock) and on forwarding a work item.</summary>
public class TriggerTests : IDisposable
{
    private readonly Seed _s = new();

    /// <summary>
    /// With reference 3 gone, work item 1 has only its Review reference, which is the row the join
    /// in the open-trigger test reads. Template 1 is enabled for EventId 1, so its triggers run
    /// while the work item sits at Review. Connection 1 is the server that the email trigger's
    /// ServerId 1 points to.
    /// </summary>
    public TriggerTests() => _s.Sql("""
        DELETE FROM ATWorkItemReference WHERE WorkItemReferenceId = 3;
        INSERT INTO ATTemplates (Id, Name, TemplateTypeId, ObjectId, CreateDate, ModifyDate) VALUES (1,'Review triggers',1,'E9000000-0000-0000-0000-000000000001','2024-01-01','2024-01-01');
        INSERT INTO ATEventTriggerTemplate (Id, EventId, TemplateId, [Order], Enabled) VALUES (1,1,1,1,1);
        UPDATE ATConnection SET UserName = 'mailer', Password = 'secret' WHERE Id = 1;
        """);

    public void Dispose() => _s.Dispose();

    /// <summary>
    /// The JSON is placed between single quotes in the SQL text, so it must not contain any. Hook
    /// and action are written as their integer values.
    /// </summary>
    private void Trigger(ATTriggerHook hook, ATTriggerAction action, string json) =>
        _s.Sql($"INSERT INTO ATEventTriggerDefinition (ProcessId, TemplateId, HookId, ActionId, TriggerAction) VALUES (1,1,{(int)hook},{(int)action},'{json}')");

    /// <summary>
    /// Forwards reference 1 out of queue 1 with the Approve action as "alice", which fires the
    /// OnForwardWorkItem triggers.
    /// </summary>
    private Task<CodeResponse<Core.DTO.WorkItemListItemDTO>> Forward() =>
        _s.Get<IWorkItemService>().ForwardWorkItemAsync(new ForwardWorkItemRequest { WorkItemReferenceId = 1, RelatedQueueId = 1, ActionFromDropDown = "Approve" }, "alice");

    [Fact]
    public async Task MessageTemplatesAreFilledFromTheDatabase()
    {
        _s.Sql("""
            UPDATE ATUser SET DisplayName = 'Alice A' WHERE UserName = 'alice'; UPDATE ATUser SET DisplayName = 'Bob B' WHERE UserName = 'bob';
            INSERT INTO ATUserProperty (UserName, PropertyName, PropertyValue) VALUES ('alice','Email','alice@example.org');
            INSERT INTO ATEventType (Id, Description, ShortName) VALUES (2,'Queue','Queue');
            INSERT INTO ATSystemParameter (ParamID, ParamName, ParamValue) VALUES (1,'RapidUrl','http://localhost/rapid');
            INSERT INTO ATExceptionNote (WorkItemReferenceID, ExceptionReason, ExceptionType) VALUES (1,'Bad scan',1);
            INSERT INTO ATFieldInstanceOption (FieldID, FieldValue, WorkItemID) VALUES (3,'Red',1);
            """);

        // Placeholders that the rows can fill are replaced, and the others become "No data". For
        // example, lastactionuser becomes bob from the reference's LastAction, eventtype becomes
        // Queue from EventTypeID 2, and sourceuseremail stays empty because bob has no Email
        // property. {{@Name}} reads a folder field value by field name, so {{@Nope}}, which
        // matches no field, gives "No data".
        var text = await _s.Get<IMessageProcessor>().ProcessMessage(new MessageModel
        {
            WorkItemId = 1, SourceUser = "bob", EventId = 1,
            Message = "{{workitemname}} by {{creator}}, ref {{workitemreferenceid}} in {{queueid}} from {{lastactionuser}}; {{creatordisplayname}}/{{lastactionuserdisplayname}} "
                + "{{creatoremail}} {{sourceuseremail}}; {{processname}} v{{processversion}} at {{eventname}} ({{eventtype}}); {{@Customer}} {{@Color}} {{@Nope}}; "
                + "{{exceptionnote}} {{rapidurl}} {{supportemailaddress}} {{sourceuser}} {{sourcequeueid}}"
        });

        Assert.Equal("WI-1 by alice, ref 1 in 1 from bob; Alice A/Bob B alice@example.org No data; Orders v2 at Review (Queue); ACME Red No data; "
            + "Bad scan http://localhost/rapid No data bob No data", text);
    }

    [Theory]
    [InlineData(3, "{{workitemname}}", "{{workitemname}}")]
    [InlineData(3, "{{exceptionnote}}", "No data")]
    [InlineData(3, "{{creatordisplayname}}", "{{creatordisplayname}}")]
    [InlineData(3, "{{creatoremail}}", "{{creatoremail}}")]
    [InlineData(3, "{{processname}}", "{{processname}}")]
    [InlineData(4, "{{processname}}", "{{processname}}")]
    [InlineData(3, "{{eventname}}", "{{eventname}}")]
    [InlineData(4, "{{eventname}}", "{{eventname}}")]
    public async Task MessageTemplatesOfAWorkItemWithoutAReferenceOrEventKeepWhatTheyCannotFill(int workItemId, string message, string expected)
    {
        // work item 3 has no reference row; work item 4's reference has no event
        _s.Sql("""
            INSERT INTO ATWorkItem (WorkItemId, WorkItemName, Creator, Created, Priority, ProcessID) VALUES (3,'WI-3','alice','2024-01-01',0,1),(4,'WI-4','alice','2024-01-01',0,1);
            INSERT INTO ATWorkItemReference (WorkItemReferenceId, WorkItemId, Expired, Status) VALUES (4,4,0,0);
            """);

        // When the reference or event row is missing, a placeholder that needs it stays as
        // written, except exceptionnote, which becomes "No data". In every row, workitemid is
        // filled from the model's WorkItemId.
        var text = await _s.Get<IMessageProcessor>().ProcessMessage(new MessageModel { WorkItemId = workItemId, EventId = 1, Message = message + " of {{workitemid}}" });

        Assert.Equal($"{expected} of {workItemId}", text);
    }

    [Fact]
    public async Task ForwardTriggerSendsTheWorkItemToAnotherEvent()
    {
        // The trigger sends the forwarded item to event 2, MyInbox. The reference is expected to
        // hold event 2 and queue 2 with ServerRequest 9, and the response to report queue 2.
        Trigger(ATTriggerHook.OnForwardWorkItem, ATTriggerAction.SendToEvent, """{"EventId":2}""");

        var r = await Forward();

        Assert.Equal((ResponseCode.OK, 2), (r.ResponseCode, r.Data.QueueId));
        Assert.Equal("2|2|9", _s.Scalar("SELECT EventID || '|' || QueueId || '|' || ServerRequest FROM ATWorkItemReference WHERE WorkItemReferenceId = 1"));
    }

    [Fact]
    public async Task ForwardTriggerAssignsAFolderFieldFromAQuery()
    {
        // The query runs with @workItemId bound to the forwarded item, so work item 1 gives 7.
        // That result is stored in field 2, Total, as a number instance.
        Trigger(ATTriggerHook.OnForwardWorkItem, ATTriggerAction.RunSqlQueryWithResultInFolderField,
            """{"SqlQuery":"SELECT WorkItemId * 7 FROM ATWorkItem WHERE WorkItemId = @workItemId","ProcessId":1,"FieldId":2}""");

        Assert.Equal(ResponseCode.OK, (await Forward()).ResponseCode);
        Assert.Equal("7", _s.Scalar("SELECT CAST(FieldValue AS INT) FROM ATFieldInstanceNumber WHERE FieldID = 2 AND WorkItemID = 1"));
    }

    [Fact]
    public async Task OpenTriggerSendsTheWorkItemToAnotherProcess()
    {
        // Process 2 has a Start event 10 and a second event 11 of type 2. The expected EventID of
        // 11 shows where the item lands, and the lock taken by "alice" is expected to remain.
        _s.Sql("""
            INSERT INTO ATProcessDefinition (ProcessID, ProcessName, ProcessVersion, Status, ProcessType, ObjectId) VALUES (2,'Archive',1,1,0,'A0000000-0000-0000-0000-000000000002');
            INSERT INTO ATEventDefinition (EventID, ProcessID, EventName, EventTypeID, ProcessAtServer) VALUES (10,2,'Start',0,0),(11,2,'Archive',2,0);
            """);
        Trigger(ATTriggerHook.OnOpenWorkItem, ATTriggerAction.SendToProcess, """{"ProcessId":2}""");

        var r = await _s.Get<IWorkItemService>().LockWorkItemAsync(1, "alice");

        Assert.Equal("Work item 1 successfully locked by user alice.", r.Result);
        Assert.Equal("2|alice|11|9", _s.Scalar("SELECT w.ProcessID || '|' || w.LockedBy || '|' || r.EventID || '|' || r.ServerRequest FROM ATWorkItem w JOIN ATWorkItemReference r ON r.WorkItemId = w.WorkItemId WHERE w.WorkItemId = 1"));
    }

    [Fact]
    public async Task OpenTriggerSendsAnEmailWithTheTemplateFilled()
    {
        // A new Guid in the subject lets the test pick out its own mail among the files already in
        // the drop folder.
        var subject = "Opened " + Guid.NewGuid();
        Trigger(ATTriggerHook.OnOpenWorkItem, ATTriggerAction.SendEmail,
            $$$"""{"ServerId":1,"From":"agent@example.org","ReplyTo":"agent@example.org","Recipients":["carol@example.org"],"Subject":"{{{subject}}}","Message":"{{workitemname}} opened by {{sourceuser}}"}""");

        await _s.Get<IWorkItemService>().LockWorkItemAsync(1, "alice");

        var mail = Directory.GetFiles("/tmp/dorbeno-mail/new").Select(File.ReadAllText).Single(m => m.Contains(subject));
        // The body starts after the first blank line and is base64 encoded. sourceuser fills as
        // bob, the reference's SourceUser, not as the user who opened the item.
        Assert.Equal("WI-1 opened by bob", Encoding.UTF8.GetString(Convert.FromBase64String(mail[(mail.IndexOf("\n\n") + 2)..]))); // the body, in base64
    }

    [Fact]
    public async Task OpeningRunsNoMoveToEventTrigger()
    {
        // An OnOpenWorkItem trigger with SendToEvent is expected to leave the reference at event
        // 1.
        Trigger(ATTriggerHook.OnOpenWorkItem, ATTriggerAction.SendToEvent, """{"EventId":2}""");

        await _s.Get<IWorkItemService>().LockWorkItemAsync(1, "alice");

        Assert.Equal("1", _s.Scalar("SELECT EventID FROM ATWorkItemReference WHERE WorkItemReferenceId = 1"));
    }
}
