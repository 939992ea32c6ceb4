/*
 * Runs IWorkItemService through listing, creating, cloning, locking, forwarding, renaming and
 * deleting work items. Most calls use reference 7, which the assertions tie to work item 1, Order
 * 1, in queue 1. DeleteWorkItemsAsync takes the work item id 1 instead. Each test checks the
 * service's result and then the rows it left, reading them through world.Scalar. SQLite's ||
 * concatenation lets several columns compare as one string.
 */
using DORBENO.Core.Enums;
using DORBENO.Core.Models;
using DORBENO.Core.Models.Request;
using DORBENO.Core.Services;
using FluentValidation;

namespace DORBENO.Tests.WorkItems;

public class WorkItemServiceTests
{
    [Fact]
    public async Task ListsWorkItemsOfAQueueAndOfTheUsersInbox()
    {
        using var world = new World();
        var service = world.Get<IWorkItemService>();

        // Listing by queue returns each item with its description, its queue name and a SentBy
        // value made of user and last action joined by a colon.
        var byQueue = await service.ListWorkItems(new WorkItemByQueueRequest { UserName = "alice", QueueId = 1 });
        var item = Assert.Single(byQueue.Data);
        Assert.Equal((7, "Order 1", "Inbox", "bob:Send"), (item.WorkItemReferenceId, item.Description, item.QueueName, item.SentBy));
        // Folder fields come with each listed item, and Order 1 has only Customer.
        Assert.Equal(("Customer", "Initech"), (Assert.Single(item.FieldList).FieldName, item.FieldList[0].FieldValue));

        // Without a QueueId the listing is the user's inbox. Alice with a capital A still finds
        // alice's item, so user names match regardless of case.
        var inbox = await service.ListWorkItems(new BaseRequest { UserName = "Alice" });
        Assert.Equal("Orders v1", Assert.Single(inbox.Data).ProcessName);
        // A user with nothing in the inbox gets null Data, not an empty list.
        Assert.Null((await service.ListWorkItems(new BaseRequest { UserName = "bob" })).Data);
    }

    [Fact]
    public async Task CreatesAWorkItemForTheStartEventWithItsFieldsDocumentsAndNotes()
    {
        using var world = new World();
        // Documents here carry their file as a Base64 string with their template fields inline,
        // unlike AddDocumentRequest, which takes bytes.
        var request = new CreateWorkItemRequest
        {
            WorkItemName = "Order 2", ProcessId = 1,
            FolderFields = [new() { FolderFieldId = 1, FolderFieldName = "Customer", FolderFieldType = FieldInstanceType.String, FolderFieldValue = "ACME" }],
            Documents = [new() { DocumentName = "a.pdf", DocumentTemplateId = 1, DocumentTemplateName = "DefaultTemplate", DocumentFile = "JVBERi0=",
                DocumentFields = [new() { FieldName = "Description", FieldValue = "second", FieldType = ATDocumentFieldType.String }] }],
            Notes = [new() { Note = "urgent" }]
        };

        var created = await world.Get<IWorkItemService>().CreateWorkItemAsync(request, "alice");

        Assert.True(created.Success);
        var id = created.Result.WorkItemId;
        // The new reference sits at event 1 with ServerRequest and ServerRequestParam both 1.
        Assert.Equal("1|1|1", world.Scalar($"SELECT ServerRequest || '|' || ServerRequestParam || '|' || EventID FROM ATWorkItemReference WHERE WorkItemId = {id}"));
        // Each part of the request lands in its own table: the string folder field in
        // ATFieldInstanceString, the document field in ATD_DefaultTemplate and the note in ATNote.
        Assert.Equal("ACME", world.Scalar($"SELECT FieldValue FROM ATFieldInstanceString WHERE WorkItemID = {id}"));
        Assert.Equal("second", world.Scalar($"SELECT t.Description FROM ATD_DefaultTemplate t JOIN ATDocument d ON d.DocumentId = t.DocumentID WHERE d.WorkItemId = {id}"));
        Assert.Equal("urgent", world.Scalar($"SELECT Note FROM ATNote WHERE WorkItemId = {id}"));
    }

    [Fact]
    public async Task ClonesAWorkItemWithItsDocumentsAndTemplateFields()
    {
        using var world = new World();

        var request = new CloneWorkItemRequest { WorkItemReferenceId = 7, NewWorkItemName = "Copy", CloneTrackingRecordMessage = "cloned" };
        Assert.True(world.Get<IValidator<CloneWorkItemRequest>>().Validate(request).IsValid);

        var clone = await world.Get<IWorkItemService>().CloneWorkItemAsync(request, "alice");

        Assert.Equal(ResponseCode.OK, clone.ResponseCode);
        // The clone takes NewWorkItemName as its description and stays in the source's queue 1.
        Assert.Equal(("Copy", 1), (clone.Data.Description, clone.Data.QueueId));
        // The copied document's template row carries the original value, first.
        Assert.Equal("first", world.Scalar($"SELECT t.Description FROM ATD_DefaultTemplate t JOIN ATDocument d ON d.DocumentId = t.DocumentID WHERE d.WorkItemId = {clone.Data.WorkItemId}"));
    }

    [Fact]
    public async Task LocksAndUnlocksAWorkItem()
    {
        using var world = new World();
        var service = world.Get<IWorkItemService>();

        // The lock message names work item 1, not reference 7.
        Assert.Equal("Work item 1 successfully locked by user alice.", (await service.LockWorkItemAsync(7, "alice")).Result);
        // IsLockedForUserByWorkItemReferenceId is false for the holder of the lock and true for
        // another user.
        Assert.False(await service.IsLockedForUserByWorkItemReferenceId(7, "alice"));
        Assert.True(await service.IsLockedForUserByWorkItemReferenceId(7, "bob"));
        // A second lock attempt returns a message naming the holder rather than throwing.
        Assert.Equal("Work item is already locked by another user: alice.", (await service.LockWorkItemAsync(7, "bob")).Result);

        // Unlock takes only the reference id, with no user, and afterwards bob is no longer locked
        // out.
        Assert.True((await service.UnlockWorkItemAsync(7)).Success);
        Assert.False(await service.IsLockedForUserByWorkItemReferenceId(7, "bob"));
    }

    [Fact]
    public async Task ForwardLeavesTheReferenceForTheProcessAgent()
    {
        using var world = new World();
        var request = new ForwardWorkItemRequest { WorkItemReferenceId = 7, ActionFromDropDown = "Approve", RelatedQueueId = 1 };
        Assert.True(world.Get<IValidator<ForwardWorkItemRequest>>().Validate(request).IsValid);

        var forwarded = await world.Get<IWorkItemService>().ForwardWorkItemAsync(request, "alice");

        // After the forward, the reference has left its queue (QueueId is NULL) with ServerRequest
        // 9. Its source user and queue are alice and 1, it is at event 2 with last action
        // alice:Approve, and event 2 is Inbox on agent1 with next event 3.
        Assert.Equal(ResponseCode.OK, forwarded.ResponseCode);
        // the process agent's own query (Worker.ProcessWorkItemsAsync) for ForwardExistingWorkItem
        Assert.Equal("Order 1|alice|1|2|alice:Approve|Inbox|3", world.Scalar(@"SELECT wi.WorkItemName || '|' || wir.SourceUser || '|' || wir.SourceQueueId || '|' || wir.EventID || '|' || wir.LastAction || '|' || ed.EventName || '|' || ed.NextEventID
            FROM ATWorkItem wi JOIN ATWorkItemReference wir ON wir.WorkItemId = wi.WorkItemId JOIN ATEventDefinition ed on wir.EventID = ed.EventID
            WHERE ed.server = 'agent1' And ServerRequest = 9 AND wir.QueueId IS NULL"));
    }

    [Fact]
    public async Task ForwardFromAQueueOfAnotherEventTypeIsNotChecked()
    {
        using var world = new World();
        // Event 2 is given the new event type 8, Decision, before the forward, and the forward
        // still returns OK.
        world.Exec("INSERT INTO ATEventType (Id, Description) VALUES (8, 'Decision'); UPDATE ATEventDefinition SET EventTypeID = 8 WHERE EventID = 2;");

        var forwarded = await world.Get<IWorkItemService>().ForwardWorkItemAsync(new ForwardWorkItemRequest { WorkItemReferenceId = 7, ActionFromDropDown = "Approve", RelatedQueueId = 1 }, "alice");

        Assert.Equal(ResponseCode.OK, forwarded.ResponseCode);
    }

    [Fact]
    public async Task RenamesAndDeletesWorkItems()
    {
        using var world = new World();
        var service = world.Get<IWorkItemService>();

        // RenameWorkItemAsync takes reference 7 but renames work item 1, and it returns the new
        // name.
        Assert.Equal("Renamed", (await service.RenameWorkItemAsync("Renamed", 7)).Result);
        Assert.Equal("Renamed", world.Scalar("SELECT WorkItemName FROM ATWorkItem WHERE WorkItemId = 1"));

        // Deleting work item 1 also removes its document's template row, so ATD_DefaultTemplate
        // ends empty.
        Assert.True((await service.DeleteWorkItemsAsync([1])).Success);
        Assert.Equal(0, world.Scalar("SELECT COUNT(*) FROM ATWorkItem"));
        Assert.Equal(0, world.Scalar("SELECT COUNT(*) FROM ATD_DefaultTemplate"));
    }
}
