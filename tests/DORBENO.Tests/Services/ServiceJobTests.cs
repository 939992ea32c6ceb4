/*
 * Each test resolves one service from its own seeded database, makes one call, mostly as the
 * Editors member "alice", and checks the response. Where the call writes, the test also checks the
 * rows it left, read back through Scalar. Some tests first change the seed with Sql to build their
 * case, for example by pointing a right at an unused id or by adding a process with no rights.
 * xUnit creates a new class instance for each test, so every test gets a fresh Seed, disposed
 * after it.
 */
using DORBENO.Core.Enums;
using DORBENO.Core.Models.Request;
using DORBENO.Core.Models.Request.Process;
using DORBENO.Core.Services;

namespace DORBENO.Tests.Services;

/// <summary>One test a job of the user-facing services, each through RegisterServices on a seeded database, for alice.</summary>
public class ServiceJobTests : IDisposable
{
    private readonly Seed _s = new();

    public void Dispose() => _s.Dispose();

    [Fact]
    public async Task FolderFieldsOfAWorkItemCarryValuesOptionsAndEditRights()
    {
        // Reference 1 is work item 1 in queue Review. The seed holds a value only for Customer, in
        // ATFieldInstanceString.
        var r = await _s.Get<IFolderFieldService>().ListFolderFieldItems(new FolderFieldRequest { UserName = "alice", WorkItemReferenceId = 1 });

        Assert.Equal(ResponseCode.OK, r.ResponseCode);
        var f = r.Data.FieldList.OrderBy(x => x.FieldId).ToArray();
        Assert.Equal(["Customer", "Total", "Color"], f.Select(x => x.FieldName));
        // Customer has two field-right rows for Editors and is editable, while Total has one and
        // is not. Color's InitialValue is a query over ATQueue ordered by Queue, so its options
        // are the two queue names in order.
        Assert.Equal(("ACME", true), (f[0].FieldValue, f[0].EditAllowed));
        // Total has no instance row, so its value comes back null.
        Assert.Equal((null, false), (f[1].FieldValue, f[1].EditAllowed));
        Assert.Equal(["MyInbox", "Review"], f[2].FieldOptions);
    }

    [Fact]
    public async Task FolderFieldsOfAProcessAreThoseTheUserMayView()
    {
        // Total's only right row is pointed at an id no field has, which leaves Total with no
        // rights. Customer and Color keep both of their rows, so they stay listed and editable.
        _s.Sql("UPDATE ATRight SET ObjectGuid = 'F0000000-0000-0000-0000-000000000009' WHERE ObjectGuid = '" + Seed.Total + "' AND AllowRights = 1");

        var r = await _s.Get<IFolderFieldService>().ListFolderFieldItems(new FolderFieldsByProcessIdRequest { UserName = "alice", ProcessId = 1 });

        Assert.Equal(["Customer", "Color"], r.Data.Select(x => x.FieldName));
        Assert.All(r.Data, x => Assert.True(x.EditAllowed));
    }

    [Fact]
    public async Task FieldValuesAreUpdatedAndInserted()
    {
        // Customer carries its FieldInstanceId 1, so its string row is updated in place. Color has
        // no instance id and no row yet, so an option row must be inserted. The two Scalar checks
        // read each table.
        var r = await _s.Get<IFolderFieldService>().UpdateFieldListOfValues("alice", new UpdateFieldListOfValuesRequest
        {
            WorkItemId = 1,
            UpdatedFields =
            [
                new() { FieldId = 1, FieldInstanceId = 1, FieldName = "Customer", InstanceType = FieldInstanceType.String, NewValue = "Globex" },
                new() { FieldId = 3, FieldName = "Color", InstanceType = FieldInstanceType.Option, NewValue = "Review" }
            ]
        });

        Assert.Equal(ResponseCode.OK, r.ResponseCode);
        Assert.Equal("Globex", _s.Scalar("SELECT FieldValue FROM ATFieldInstanceString WHERE FieldID = 1 AND WorkItemID = 1"));
        Assert.Equal("Review", _s.Scalar("SELECT FieldValue FROM ATFieldInstanceOption WHERE FieldID = 3 AND WorkItemID = 1"));
    }

    [Fact]
    public async Task NotesAreAddedWithTemplateVariablesFilledAndListed()
    {
        var notes = _s.Get<INoteService>();

        // The placeholders are replaced when the note is added. Work item 1 fills workitemid, the
        // SourceUser of its reference fills sourceuser with "bob", and the process name gives
        // Orders. The listing by reference 1 then shows the stored, already-filled text.
        var added = await notes.AddNote(new CreateNoteRequest { UserName = "alice", Note = new() { WorkItemId = 1, Note = "Checked {{workitemid}} from {{sourceuser}} in {{processname}}" } });
        var listed = await notes.GetNotes(new NotesRequest { UserName = "alice", WorkItemReferenceId = 1 });

        Assert.Equal("Checked 1 from bob in Orders", added.Result.Note);
        Assert.Equal(("alice", "Checked 1 from bob in Orders"), (listed.Result.Notes.Single().Submitter, listed.Result.Notes.Single().Note));
    }

    [Fact]
    public async Task ProcessesTheUserMayUseAreListed()
    {
        // The second process has no rights for Editors, so only Orders may be listed. Its
        // ProcessVersion of 2 is expected as "v2".
        _s.Sql($"INSERT INTO ATProcessDefinition (ProcessID, ProcessName, ProcessVersion, Status, ProcessType, ObjectId) VALUES (2,'Hidden',1,1,0,'A0000000-0000-0000-0000-000000000002')");

        var r = await _s.Get<IProcessService>().ListProcesses(new ListProcessRequest { UserName = "alice" });

        Assert.True(r.Success);
        Assert.Equal(("Orders", "v2", 1), (r.Result.Single().Name, r.Result.Single().Version, r.Result.Single().Id));
    }

    [Fact]
    public async Task ProcessPermissionsOfTheUserAreListed()
    {
        // Editors hold three process-level rows on Orders in the seed. The result is sorted before
        // the comparison because its order is not part of the check.
        var r = await _s.Get<IProcessService>().ListProcessesPermissions(new ListProcessAllowedRights { UserName = "alice", ProcessId = 1 });

        Assert.Equal([ATRightAllowRight.UseProcess, ATRightAllowRight.ViewTracking, ATRightAllowRight.AddNote], r.Result.Order());
    }

    [Fact]
    public async Task AllowedTemplatesOfAProcessMarkTheDefault()
    {
        // Contracts gets a template-right row with AllowRights 11, unlike the 10 of the two seeded
        // rows, and is expected not to be listed. Default is marked because ATProcessDefinition's
        // DefaultDocTemplate is 1, the CabinetID of Default.
        _s.Sql($"INSERT INTO ATDocumentCabinet (CabinetID, CabinetName, TemplateTypeId, ObjectId) VALUES (3,'Contracts',1,'E0000000-0000-0000-0000-000000000003'); INSERT INTO ATProcessDocumentTemplateRight (ProcessObjectId, AllowRights, DocumentTemplateObjectid) VALUES ('{Seed.Process}',11,'E0000000-0000-0000-0000-000000000003')");

        var r = await _s.Get<IProcessService>().ListProcessesAllowedTemplates(new ListProcessAllowedTemplatesRequest { ProcessId = 1 });

        Assert.Equal(1, r.Result.ProcessId);
        Assert.Equal([("Default", true), ("Invoices", false)], r.Result.Templates.OrderBy(t => t.TemplateId).Select(t => (t.TemplateName, t.IsDefault)));
    }

    [Fact]
    public async Task DefaultTemplateOfAProcessIsUpdated()
    {
        // The request names the process and cabinet by ObjectId. The stored default is the
        // cabinet's CabinetID, which is 2 for Cabinet2.
        await _s.Get<IProcessService>().UpdateProcessDefaultTemplate(new UpdateProcessDefaultTemplateRequest { ProcessId = Guid.Parse(Seed.Process), DocumentTemplateTypeId = Guid.Parse(Seed.Cabinet2) });

        Assert.Equal("2", _s.Scalar("SELECT DefaultDocTemplate FROM ATProcessDefinition WHERE ProcessID = 1"));
    }

    [Fact]
    public async Task QueuesTheUserMayUseAreListed()
    {
        // Only Review is expected, and Review is the one queue with an ATRight row for Editors.
        // Its Signable 1 comes back as true, and its Alias as "Rev".
        var r = await _s.Get<IQueueService>().ListQueues(new ListQueuesRequest { UserName = "alice", ProcessId = 1 });

        Assert.Equal(ResponseCode.OK, r.ResponseCode);
        Assert.Equal("Orders", r.Data.ProcessName);
        Assert.Equal([(1, "Review", "Rev", true)], r.Data.Queues.Select(q => (q.QueueId, q.QueueName, q.QueueAlias, q.Signable)));
    }

    [Fact]
    public async Task RightsAreGrantedAndWithdrawn()
    {
        var editors = Guid.Parse(Seed.Editors);
        // Reject has no row with AllowRights 22 and Review has one row. The test expects the
        // Reject item to add such a row and the Review item to remove Review's only row.
        await _s.Get<IRightsService>().UpdateRights(new UpdateRightRequest
        {
            UserName = "alice",
            UpdateRequestItem =
            [
                new() { GroupId = editors, ObjectType = ObjectType.Button, AllowRight = ATRightAllowRight.ClickButton, ObjectId = Guid.Parse(Seed.Reject) },
                new() { GroupId = editors, ObjectType = ObjectType.Queue, AllowRight = ATRightAllowRight.UseQueue, ObjectId = Guid.Parse(Seed.Review) }
            ]
        });

        Assert.Equal("1", _s.Scalar($"SELECT COUNT(*) FROM ATRight WHERE ObjectGuid = '{Seed.Reject}' AND AllowRights = 22"));
        Assert.Equal("0", _s.Scalar($"SELECT COUNT(*) FROM ATRight WHERE ObjectGuid = '{Seed.Review}'"));
    }

    [Fact]
    public async Task ProcessRightsOfAGroupAreListed()
    {
        // The expectations follow the seed rows. Total has one field-right row and is view-only.
        // Amount, the single document field, has one row with AllowRights 11. Of the two cabinets,
        // both with a template-right row, only Default is expected in the limit.
        var r = (await _s.Get<IRightsService>().ListProcessRights(new ListProcessRightsRequest { UserName = "alice", ProcessId = 1, GroupId = Guid.Parse(Seed.Editors) })).Result;

        Assert.Equal([ATRightAllowRight.UseProcess, ATRightAllowRight.ViewTracking, ATRightAllowRight.AddNote], r.AllowedProcessPermissions.Order());
        Assert.Equal([("Customer", true, true), ("Total", true, false), ("Color", true, true)], r.AllowedFolderFieldPermissions.Select(f => (f.FieldName, f.AllowedToView, f.AllowedToEdit)));
        Assert.Equal([("Default", true), ("Invoices", false)], r.Templates.Select(t => (t.TemplateName, t.InLimit)));
        Assert.Equal(("Amount", true, false), r.AllowedDocumentFieldPermissions.Select(f => (f.FieldName, f.AllowedToView, f.AllowedToEdit)).Single());
    }

    [Fact]
    public async Task QueueRightsOfAGroupAreListed()
    {
        // Approve has two button-right rows and is clickable, while Reject has one and may only be
        // viewed.
        var r = (await _s.Get<IRightsService>().ListQueuesRights(new ListQueuesRightsRequest { UserName = "alice", QueueId = 1, GroupId = Guid.Parse(Seed.Editors) })).Result;

        Assert.Equal([ATRightAllowRight.UseQueue], r.QueueRights);
        Assert.Equal([("Approve", true, true), ("Reject", true, false)], r.ButtonPermissions.Select(b => (b.ButtonName, b.AllowedToView, b.AllowedToClick)));
    }

    [Fact]
    public async Task ButtonsOfAQueueAreThoseTheUserMayView()
    {
        // The user sees the same split on reference 1, with Value and Index taken from ButtonValue
        // and ButtonIndex.
        var r = await _s.Get<IButtonService>().ListButtons(new ButtonRequest { UserName = "alice", QueueId = 1, WorkItemReferenceId = 1 });

        Assert.Equal([("Approve", "ok", true, 1), ("Reject", "no", false, 2)], r.Data.Select(b => (b.Name, b.Value, b.AllowedToClick, b.Index)));
    }

    [Fact]
    public async Task ButtonsOfAnInboxAreAllClickableForTheAssignee()
    {
        // Reference 3 is the MyInbox row assigned to "alice". Done has no ATRight row at all, yet
        // it is expected to be clickable for the assignee.
        var r = await _s.Get<IButtonService>().ListButtons(new ButtonRequest { UserName = "alice", QueueId = 2, WorkItemReferenceId = 3 });

        Assert.Equal(("Done", true), r.Data.Select(b => (b.Name, b.AllowedToClick)).Single());
    }

    [Fact]
    public async Task TrackingRecordsOfAWorkItemAreListed()
    {
        var r = await _s.Get<ITrackingRecordService>().ListTrackingRecords(new TrackingRecordRequest { UserName = "alice", WorkItemReferenceId = 1 });

        Assert.Equal(ResponseCode.OK, r.ResponseCode);
        // The record's LastActionId 1 is expected to come out as the name Approve. Message comes
        // from the record, and Description comes from its tracking definition.
        Assert.Equal((1, "alice", "Approve", "approved", "Arrived in Review"), r.Data.Select(t => (t.EventId, t.UserName, t.LastAction, t.Message, t.Description)).Single());
        // A reference id that does not exist gives NotFound.
        Assert.Equal(ResponseCode.NotFound, (await _s.Get<ITrackingRecordService>().ListTrackingRecords(new TrackingRecordRequest { UserName = "alice", WorkItemReferenceId = 99 })).ResponseCode);
        _s.Sql("UPDATE ATWorkItemReference SET QueueId = NULL WHERE WorkItemReferenceId = 1"); // forwarded, not yet in its next queue
        // An existing reference with no queue gives BadRequest, not NotFound.
        Assert.Equal(ResponseCode.BadRequest, (await _s.Get<ITrackingRecordService>().ListTrackingRecords(new TrackingRecordRequest { UserName = "alice", WorkItemReferenceId = 1 })).ResponseCode);
    }

    [Fact]
    public async Task ConnectionsOfATypeAreListed()
    {
        // Of the two seeded connections, only the one with Type 1 is expected for EmailConnection.
        var r = await _s.Get<IConnectionService>().ListConnections(new ListConnectionRequest { ATConnectionType = ATConnectionType.EmailConnection });

        Assert.Equal((1, "smtp", "127.0.0.1:2525"), r.Result.Select(c => (c.Id, c.Name, c.ConnectionString)).Single());
    }

    [Fact]
    public async Task TemplateLimitOfAProcessIsReplacedAndListed()
    {
        var rights = _s.Get<IProcessDocumentTemplateRightsService>();
        var process = Guid.Parse(Seed.Process);

        // Both cabinets start in the limit. Passing only Cabinet2 replaces the whole limit, so
        // Cabinet1 drops out, and the listing shows the remaining row with ProcessUseTemplate.
        await rights.UpdateProcessLimitTemplate([new() { ProcessId = process, DocumentTemplateTypeId = Guid.Parse(Seed.Cabinet2) }]);
        var listed = await rights.ListProcessLimitTemplate(process);

        Assert.Equal((Guid.Parse(Seed.Cabinet2), ATRightAllowRight.ProcessUseTemplate), listed.Select(t => (t.DocumentTemplateObjectId, t.AllowRight)).Single());
        Assert.Equal("0", _s.Scalar("SELECT COUNT(*) FROM ATRight WHERE AllowRights = 11")); // the dropped template's field rights go too
    }
}
