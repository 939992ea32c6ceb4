/*
 * Checks that the services refuse calls a user may not make or that break a validation rule, and
 * that refused calls change no data. A refusal takes one of three forms, and the tests pin which
 * one each call uses. The forms are a thrown ForbiddenAccessException or
 * InvalidOperationException, a response with ResponseCode.Forbidden or BadRequest, or a
 * FluentValidation ValidationException. The first two tests end by reading back the rows the
 * refused calls would have touched.
 */
using DORBENO.Core.Enums;
using DORBENO.Core.Exceptions;
using DORBENO.Core.Models;
using DORBENO.Core.Models.Request;
using DORBENO.Core.Services;
using FluentValidation;
using ValidationException = FluentValidation.ValidationException;

namespace DORBENO.Tests.WorkItems;

public class RulesTests
{
    /// <summary>
    /// Builds an update of a single field of document 1 in DefaultTemplate, with the field name,
    /// value and type chosen by the caller.
    /// </summary>
    private static UpdateDocumentFieldListRequest Fields(string name, string value, ATDocumentFieldType type) =>
        new() { DocumentId = 1, DocumentTemplateId = 1, DocumentTemplateName = "DefaultTemplate", FieldsToUpdate = [new() { FieldName = name, FieldValue = value, FieldType = type }] };

    [Fact]
    public async Task AUserWithoutTheRightIsRefused()
    {
        using var world = new World();
        var workItems = world.Get<IWorkItemService>();
        var documents = world.Get<IDocumentService>();

        // For bob, create, delete and add throw ForbiddenAccessException, while clone, forward,
        // rename and content update return Forbidden.
        await Assert.ThrowsAsync<ForbiddenAccessException>(() => workItems.CreateWorkItemAsync(new CreateWorkItemRequest { WorkItemName = "x", ProcessId = 1, FolderFields = [], Documents = [], Notes = [] }, "bob"));
        Assert.Equal(ResponseCode.Forbidden, (await workItems.CloneWorkItemAsync(new CloneWorkItemRequest { WorkItemReferenceId = 7, NewWorkItemName = "x" }, "bob")).ResponseCode);
        Assert.Equal(ResponseCode.Forbidden, (await workItems.ForwardWorkItemAsync(new ForwardWorkItemRequest { WorkItemReferenceId = 7, ActionFromDropDown = "Approve", RelatedQueueId = 1 }, "bob")).ResponseCode);
        Assert.Equal(ResponseCode.Forbidden, (await documents.RenameDocument("bob", new RenameDocumentRequest { ProcessId = 1, WorkItemReferenceId = 7, DocumentId = 1, NewName = "x" })).ResponseCode);
        Assert.Equal(ResponseCode.Forbidden, (await documents.UpdateDocumentContent("bob", new UpdateDocumentContentRequest { ProcessId = 1, WorkItemReferenceId = 7, DocumentId = 1, DocumentFile = [1] })).ResponseCode);
        await Assert.ThrowsAsync<ForbiddenAccessException>(() => documents.DeleteDocument("bob", 1, true));
        await Assert.ThrowsAsync<ForbiddenAccessException>(() => documents.AddDocument("bob", new AddDocumentRequest { ProcessId = 1, WorkItemId = 7, DocumentTemplateId = 1 }));
        // alice may view DocDate but not edit it
        await Assert.ThrowsAsync<ForbiddenAccessException>(() => documents.UpdateDocumentFields("alice", Fields("DocDate", "2025-01-01", ATDocumentFieldType.Date)));

        // Nothing changed: the reference still has ServerRequest 0 and QueueId 1, and there is
        // still one work item and one document.
        Assert.Equal("0|1|1|1", world.Scalar("SELECT ServerRequest || '|' || QueueId || '|' || (SELECT COUNT(*) FROM ATWorkItem) || '|' || (SELECT COUNT(*) FROM ATDocument) FROM ATWorkItemReference"));
    }

    [Fact]
    public async Task AWorkItemLockedByAnotherUserKeepsItsDocumentsFromOthers()
    {
        using var world = new World();
        // bob now holds the lock on every work item, so alice counts as another user.
        world.Exec("UPDATE ATWorkItem SET LockedBy = 'bob'");
        var documents = world.Get<IDocumentService>();

        // Reads by alice throw InvalidOperationException while bob holds the lock.
        await Assert.ThrowsAsync<InvalidOperationException>(() => documents.ListDocumentFields(new DocumentsRequest { UserName = "alice", WorkItemReferenceId = 7 }));
        await Assert.ThrowsAsync<InvalidOperationException>(() => documents.GetDocument(new DocumentRequest { UserName = "alice", DocumentId = 1 }));
        // Rename and content update report the lock as Forbidden instead of throwing.
        Assert.Equal(ResponseCode.Forbidden, (await documents.RenameDocument("alice", new RenameDocumentRequest { ProcessId = 1, WorkItemReferenceId = 7, DocumentId = 1, NewName = "x" })).ResponseCode);
        Assert.Equal(ResponseCode.Forbidden, (await documents.UpdateDocumentContent("alice", new UpdateDocumentContentRequest { ProcessId = 1, WorkItemReferenceId = 7, DocumentId = 1, DocumentFile = [1] })).ResponseCode);
        await Assert.ThrowsAsync<InvalidOperationException>(() => documents.UpdateDocumentFields("alice", Fields("Description", "x", ATDocumentFieldType.String)));
        await Assert.ThrowsAsync<InvalidOperationException>(() => documents.DeleteDocument("alice", 1, true));

        // The join confirms that the name, size and template field of document 1 are untouched.
        Assert.Equal("scan.pdf|5|first", world.Scalar("SELECT d.DocumentName || '|' || d.DocumentSize || '|' || t.Description FROM ATDocument d JOIN ATD_DefaultTemplate t ON t.DocumentID = d.DocumentId"));
    }

    [Fact]
    public async Task ValidatorsRefuseBadRequests()
    {
        using var world = new World();

        // ProcessId 9 fails validation inside CreateWorkItemAsync, which throws
        // ValidationException.
        await Assert.ThrowsAsync<ValidationException>(() => world.Get<IWorkItemService>().CreateWorkItemAsync(new CreateWorkItemRequest { WorkItemName = "x", ProcessId = 9, FolderFields = [], Documents = [], Notes = [] }, "alice"));
        // A second template named DefaultTemplate is refused.
        await Assert.ThrowsAsync<ValidationException>(() => world.Get<IDocumentTemplateService>().CreateDocumentTemplate(new CreateDocumentTemplateRequest
            { TemplateName = "DefaultTemplate", Description = "again", TemplateType = ATTemplateType.Document, Fields = [new() { Name = "A", FieldType = ATDocumentFieldType.String, IsNullable = true }] }));
        // soon cannot be read as a date, so this Date update fails validation. The well-formed
        // DocDate update in the first test failed on rights instead.
        await Assert.ThrowsAsync<ValidationException>(() => world.Get<IDocumentService>().UpdateDocumentFields("alice", Fields("DocDate", "soon", ATDocumentFieldType.Date)));
        // A queue request with no QueueId comes back as BadRequest rather than throwing.
        Assert.Equal(ResponseCode.BadRequest, (await world.Get<IWorkItemService>().ListWorkItems(new WorkItemByQueueRequest { UserName = "alice" })).ResponseCode);

        // From here the validators run directly, and each request fails: Reject with no
        // RelatedQueueId, a clone of reference 8, a .docx file, and a rename with neither
        // WorkItemReferenceId nor DocumentName.
        Assert.False(world.Get<IValidator<ForwardWorkItemRequest>>().Validate(new ForwardWorkItemRequest { WorkItemReferenceId = 7, ActionFromDropDown = "Reject" }).IsValid);
        Assert.False(world.Get<IValidator<CloneWorkItemRequest>>().Validate(new CloneWorkItemRequest { WorkItemReferenceId = 8, NewWorkItemName = "x", CloneTrackingRecordMessage = "x" }).IsValid);
        Assert.False(world.Get<IValidator<AddDocumentRequest>>().Validate(new AddDocumentRequest { ProcessId = 1, WorkItemId = 7, DocumentName = "b.docx", DocumentTemplateId = 1, DocumentTemplateName = "DefaultTemplate", DocumentFile = [1] }).IsValid);
        Assert.False(world.Get<IValidator<RenameDocumentRequest>>().Validate(new RenameDocumentRequest { ProcessId = 1, DocumentId = 2, NewName = "x" }).IsValid);
    }
}
