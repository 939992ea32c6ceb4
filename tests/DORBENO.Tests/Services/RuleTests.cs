/*
 * Calls the folder field, note, process, queue, rights, button and tracking services with requests
 * that must be refused, on the Seed fixture. Each test resolves one service and checks the
 * response code, an empty or null result, or the exception thrown. Where a write is refused, it
 * also checks that the table is unchanged.
 */
using DORBENO.Core.Enums;
using DORBENO.Core.Exceptions;
using DORBENO.Core.Models.Request;
using DORBENO.Core.Models.Request.Process;
using DORBENO.Core.Services;
using ValidationException = FluentValidation.ValidationException;

namespace DORBENO.Tests.Services;

/// <summary>The rules the service jobs rest on: locks, rights (bob is in no group), and the validators' refusals.</summary>
public class RuleTests : IDisposable
{
    /// <summary>
    /// A fresh seed for each test, disposed by Dispose.
    /// </summary>
    private readonly Seed _s = new();

    public void Dispose() => _s.Dispose();

    /// <summary>
    /// Builds an update request that changes a single field of one work item.
    /// </summary>
    private static UpdateFieldListOfValuesRequest Update(int workItemId, int fieldId, FieldInstanceType type, string value) =>
        new() { WorkItemId = workItemId, UpdatedFields = [new() { FieldId = fieldId, FieldName = "f", InstanceType = type, NewValue = value }] };

    [Theory]
    [InlineData(0, ResponseCode.BadRequest)]
    [InlineData(99, ResponseCode.NotFound)]
    [InlineData(2, ResponseCode.Forbidden)] // locked by bob
    public async Task FolderFieldsOfAWorkItemAreRefused(int workItemReferenceId, ResponseCode code) =>
        Assert.Equal(code, (await _s.Get<IFolderFieldService>().ListFolderFieldItems(new FolderFieldRequest { UserName = "alice", WorkItemReferenceId = workItemReferenceId })).ResponseCode);

    [Fact]
    public async Task FolderFieldsOfAProcessAreNoneWithoutViewRights() =>
        Assert.Empty((await _s.Get<IFolderFieldService>().ListFolderFieldItems(new FolderFieldsByProcessIdRequest { UserName = "bob", ProcessId = 1 })).Data);

    [Theory]
    [InlineData(2, 1, "Globex")] // work item 2 is locked by bob
    [InlineData(1, 2, "5")]      // alice may only view Total
    public async Task FieldValuesAreForbiddenOnALockedWorkItemOrWithoutTheEditRight(int workItemId, int fieldId, string value)
    {
        // Field 1 is a string field; the others are sent as numbers.
        var r = await _s.Get<IFolderFieldService>().UpdateFieldListOfValues("alice", Update(workItemId, fieldId, fieldId == 1 ? FieldInstanceType.String : FieldInstanceType.Number, value));

        Assert.Equal(ResponseCode.Forbidden, r.ResponseCode);
        // After either refusal, the string table holds only its seeded value.
        Assert.Equal("ACME", _s.Scalar("SELECT group_concat(FieldValue) FROM ATFieldInstanceString"));
    }

    [Theory]
    [InlineData(3, FieldInstanceType.Option, "Green")] // not among the options the field's query gives
    [InlineData(1, FieldInstanceType.Number, "many")]
    [InlineData(1, FieldInstanceType.Date, "yesterday")]
    [InlineData(77, FieldInstanceType.String, "x")]   // no such field
    public async Task FieldValuesThatDoNotFitTheFieldAreRefused(int fieldId, FieldInstanceType type, string value) =>
        await Assert.ThrowsAsync<ValidationException>(() => _s.Get<IFolderFieldService>().UpdateFieldListOfValues("alice", Update(1, fieldId, type, value)));

    [Fact]
    public async Task NotesAreRefusedOnALockedWorkItemOrWithoutTheAddNoteRight()
    {
        var notes = _s.Get<INoteService>();

        // On the locked item, reading notes and adding one both throw InvalidOperationException; a
        // user without the right gets ForbiddenAccessException.
        await Assert.ThrowsAsync<InvalidOperationException>(() => notes.GetNotes(new NotesRequest { UserName = "alice", WorkItemReferenceId = 2 }));
        await Assert.ThrowsAsync<InvalidOperationException>(() => notes.AddNote(new CreateNoteRequest { UserName = "alice", Note = new() { WorkItemId = 2, Note = "n" } }));
        await Assert.ThrowsAsync<ForbiddenAccessException>(() => notes.AddNote(new CreateNoteRequest { UserName = "bob", Note = new() { WorkItemId = 1, Note = "n" } }));
        // No note was written by any of the three calls.
        Assert.Equal("0", _s.Scalar("SELECT COUNT(*) FROM ATNote"));
    }

    /// <summary>
    /// A work item id of 0 is refused, as is an empty or null note.
    /// </summary>
    [Theory]
    [InlineData(0, "n")]
    [InlineData(1, "")]
    [InlineData(1, null)]
    public async Task NotesWithoutAWorkItemOrTextAreRefused(int workItemId, string note) =>
        await Assert.ThrowsAsync<ValidationException>(() => _s.Get<INoteService>().AddNote(new CreateNoteRequest { UserName = "alice", Note = new() { WorkItemId = workItemId, Note = note } }));

    /// <summary>
    /// 1025 characters is one more than the allowed 1024.
    /// </summary>
    [Fact]
    public async Task NotesLongerThan1024AreRefused() =>
        await Assert.ThrowsAsync<ValidationException>(() => _s.Get<INoteService>().AddNote(new CreateNoteRequest { UserName = "alice", Note = new() { WorkItemId = 1, Note = new string('n', 1025) } }));

    [Theory]
    [InlineData("bob", "")]
    [InlineData("alice", "UPDATE ATProcessDefinition SET Status = 0")]      // inactive
    [InlineData("alice", "UPDATE ATProcessDefinition SET ProcessType = 1")] // not a typical process
    public async Task ProcessesAreNotListedWithoutTheUseRightOrWhenNotActiveAndTypical(string user, string sql)
    {
        // An empty statement leaves the seed as it is, for the user without the right.
        if (sql != "") _s.Sql(sql);

        var r = await _s.Get<IProcessService>().ListProcesses(new ListProcessRequest { UserName = user });

        // All three cases fail with the same message and a null result.
        Assert.Equal((false, null, $"No processes found for User {user}"), (r.Success, r.Result, r.Message));
    }

    [Fact]
    public async Task ProcessPermissionsOfAUserWithoutRightsAreNone()
    {
        var r = await _s.Get<IProcessService>().ListProcessesPermissions(new ListProcessAllowedRights { UserName = "bob", ProcessId = 1 });

        // The result is an empty array, not null.
        Assert.Equal((false, 0), (r.Success, r.Result.Length));
    }

    /// <summary>
    /// Both 0 and an unknown id are refused by validation.
    /// </summary>
    [Theory]
    [InlineData(0)]
    [InlineData(99)]
    public async Task AllowedTemplatesOfAnUnknownProcessAreRefused(int processId) =>
        await Assert.ThrowsAsync<ValidationException>(() => _s.Get<IProcessService>().ListProcessesAllowedTemplates(new ListProcessAllowedTemplatesRequest { ProcessId = processId }));

    [Fact]
    public async Task QueuesAreRefusedWithoutAProcessAndNoneWithoutTheUseRight()
    {
        var queues = _s.Get<IQueueService>();

        // Without a ProcessId the request is a bad request, while a user without the use right
        // gets OK with null data.
        Assert.Equal(ResponseCode.BadRequest, (await queues.ListQueues(new ListQueuesRequest { UserName = "alice" })).ResponseCode);
        var none = await queues.ListQueues(new ListQueuesRequest { UserName = "bob", ProcessId = 1 });
        Assert.Equal((ResponseCode.OK, null), (none.ResponseCode, none.Data));
    }

    /// <summary>
    /// A random GUID names a group that cannot exist.
    /// </summary>
    [Fact]
    public async Task QueueRightsOfAnUnknownGroupAreRefused() =>
        await Assert.ThrowsAsync<NotFoundException>(() => _s.Get<IRightsService>().ListQueuesRights(new ListQueuesRightsRequest { UserName = "alice", QueueId = 1, GroupId = Guid.NewGuid() }));

    [Theory]
    [InlineData(99, 1, "alice", ResponseCode.NotFound)]     // no such queue
    [InlineData(3, 1, "alice", ResponseCode.NotFound)]      // its event is neither a queue nor an inbox
    [InlineData(2, 3, "bob", ResponseCode.Unauthorized)]    // the inbox work item is assigned to alice
    public async Task ButtonsAreRefused(int queueId, int workItemReferenceId, string user, ResponseCode code)
    {
        // Queue 3 points at event 3, which is neither a queue nor an inbox, so it is refused even
        // though it exists.
        _s.Sql("INSERT INTO ATQueue (Id, Queue, EventId, ProcessId, SortType, Type, ObjectId, Signable) VALUES (3,'Begin',3,1,0,0,'B0000000-0000-0000-0000-000000000003',0)");

        var r = await _s.Get<IButtonService>().ListButtons(new ButtonRequest { UserName = user, QueueId = queueId, WorkItemReferenceId = workItemReferenceId });

        // Every refusal also leaves Data null.
        Assert.Equal((code, null), (r.ResponseCode, r.Data));
    }

    [Fact]
    public async Task ButtonsOfAQueueAreNoneWithoutTheViewRight() =>
        Assert.Empty((await _s.Get<IButtonService>().ListButtons(new ButtonRequest { UserName = "bob", QueueId = 1, WorkItemReferenceId = 1 })).Data);

    /// <summary>
    /// 0 is a bad request; references 1 and 3 are unauthorized for the user without the right.
    /// </summary>
    [Theory]
    [InlineData(0, ResponseCode.BadRequest)]
    [InlineData(1, ResponseCode.Unauthorized)] // a queue: bob has no ViewTracking right
    [InlineData(3, ResponseCode.Unauthorized)] // an inbox: assigned to alice
    public async Task TrackingRecordsAreRefused(int workItemReferenceId, ResponseCode code) =>
        Assert.Equal(code, (await _s.Get<ITrackingRecordService>().ListTrackingRecords(new TrackingRecordRequest { UserName = "bob", WorkItemReferenceId = workItemReferenceId })).ResponseCode);

    [Fact]
    public async Task TrackingRecordsOfAQueueAreShownToTheAssigneeWithoutTheRight()
    {
        // Assigning the queue work item to the user stands in for the missing ViewTracking right.
        _s.Sql("UPDATE ATWorkItemReference SET AssignedTo = 'bob' WHERE WorkItemReferenceId = 1");

        // Exactly one tracking record is returned.
        Assert.Single((await _s.Get<ITrackingRecordService>().ListTrackingRecords(new TrackingRecordRequest { UserName = "bob", WorkItemReferenceId = 1 })).Data);
    }
}
