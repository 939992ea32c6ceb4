/*
 * Runs IDocumentService against a fresh World in each test, and `using` disposes that World when
 * the test ends. Reads go through ListDocumentFields and GetDocument. Writes go through
 * RenameDocument, UpdateDocumentContent, UpdateDocumentFields, AddDocument and DeleteDocument.
 * Each test checks the returned response and then queries the tables directly with world.Scalar.
 * Write tests first assert that the request passes its FluentValidation validator, so a later
 * failure cannot come from a rejected request.
 */
using DORBENO.Core.Enums;
using DORBENO.Core.Models;
using DORBENO.Core.Models.Request;
using DORBENO.Core.Services;
using FluentValidation;

namespace DORBENO.Tests.WorkItems;

public class DocumentServiceTests
{
    [Fact]
    public async Task ListsTheDocumentsOfAWorkItemWithTheirTemplateFieldValues()
    {
        using var world = new World();

        // Assert.Single also proves that reference 7 holds exactly one document for alice.
        var document = Assert.Single((await world.Get<IDocumentService>().ListDocumentFields(new DocumentsRequest { UserName = "alice", WorkItemReferenceId = 7 })).Result);

        Assert.Equal(("scan.pdf", "DefaultTemplate"), (document.DocumentName, document.DocumentTemplateName));
        // Fields come in template order with their values as text. The date is compared through
        // DateTime.ToString(), so the expected string follows the current culture rather than a
        // fixed format. Description is editable for alice and DocDate is not.
        Assert.Equal([("Description", "first", true), ("DocDate", new DateTime(2024, 1, 2).ToString(), false)],
            document.DocumentTemplateFields.Select(f => (f.FieldName, f.FieldValue, f.IsEditable)));
    }

    [Fact]
    public async Task GetsADocumentsContent()
    {
        using var world = new World();

        var document = (await world.Get<IDocumentService>().GetDocument(new DocumentRequest { UserName = "alice", DocumentId = 1 })).Result;

        // Document content comes back as a Base64 string rather than as bytes.
        Assert.Equal(("scan.pdf", "JVBERi0="), (document.DocumentName, document.Document));
    }

    [Fact]
    public async Task RenamesADocumentKeepingItsExtension()
    {
        using var world = new World();
        // NewName has no extension, and DocumentName gives the old name whose extension is kept.
        var request = new RenameDocumentRequest { ProcessId = 1, WorkItemReferenceId = 7, DocumentId = 1, DocumentName = "scan.pdf", NewName = "invoice" };
        Assert.True(world.Get<IValidator<RenameDocumentRequest>>().Validate(request).IsValid);

        var renamed = await world.Get<IDocumentService>().RenameDocument("alice", request);

        Assert.Equal(ResponseCode.OK, renamed.ResponseCode);
        // invoice plus the .pdf of scan.pdf gives invoice.pdf in the table.
        Assert.Equal("invoice.pdf", world.Scalar("SELECT DocumentName FROM ATDocument WHERE DocumentId = 1"));
    }

    [Fact]
    public async Task UpdatesADocumentsContent()
    {
        using var world = new World();
        var request = new UpdateDocumentContentRequest { ProcessId = 1, WorkItemReferenceId = 7, DocumentId = 1, DocumentFile = [1, 2, 3] };
        Assert.True(world.Get<IValidator<UpdateDocumentContentRequest>>().Validate(request).IsValid);

        var updated = await world.Get<IDocumentService>().UpdateDocumentContent("alice", request);

        // DocumentSize is the byte count of the new file, so three bytes give 3. Reading the
        // document back returns those bytes Base64-encoded as AQID.
        Assert.Equal((ResponseCode.OK, 3), (updated.ResponseCode, updated.Data.DocumentSize));
        Assert.Equal("AQID", (await world.Get<IDocumentService>().GetDocument(new DocumentRequest { UserName = "alice", DocumentId = 1 })).Result.Document);
    }

    [Fact]
    public void AContentUpdateWithoutAFileIsRefused()
    {
        using var world = new World();

        // No DocumentFile is set, so the validator alone must refuse the request.
        var result = world.Get<IValidator<UpdateDocumentContentRequest>>().Validate(new UpdateDocumentContentRequest { ProcessId = 1, WorkItemReferenceId = 7, DocumentId = 1 });

        Assert.False(result.IsValid);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public async Task EditingADocumentNeedsTheRightOnTheDocumentsOwnProcess(bool content)
    {
        using var world = new World();
        // Builds process 2 with one event, a work item created by bob, reference 8 and document 2,
        // so the document sits outside process 1.
        world.Exec(@"
INSERT INTO ATProcessDefinition (ProcessID, ProcessName, ProcessVersion, Status, ProcessType, ObjectId) VALUES (2, 'Payroll', 1, 1, 0, '00000000-0000-0000-0000-0000000000F2');
INSERT INTO ATEventDefinition (EventID, ProcessID, EventName, EventTypeID, Server, ProcessAtServer) VALUES (4, 2, 'Payroll Inbox', 2, 'agent1', 1);
INSERT INTO ATWorkItem (WorkItemId, WorkItemName, Creator, Created, Priority, ProcessID) VALUES (2, 'Salaries', 'bob', '2024-01-02 10:00:00', 50, 2);
INSERT INTO ATWorkItemReference (WorkItemReferenceId, WorkItemId, EventID, Expired, ServerRequest, Status) VALUES (8, 2, 4, 0, 0, 0);
INSERT INTO ATDocument (DocumentId, DocumentName, CabinetId, WorkItemId, DocumentSize, DisplayOrder, Document) VALUES (2, 'pay.pdf', 1, 2, 5, 1, X'255044462D');");
        var service = world.Get<IDocumentService>();

        // alice may edit documents of process 1 only; document 2 belongs to process 2
        var response = content
            ? await service.UpdateDocumentContent("alice", new UpdateDocumentContentRequest { ProcessId = 1, WorkItemReferenceId = 8, DocumentId = 2, DocumentFile = [1, 2, 3] })
            : await service.RenameDocument("alice", new RenameDocumentRequest { ProcessId = 1, WorkItemReferenceId = 8, DocumentId = 2, DocumentName = "pay.pdf", NewName = "salaries" });

        // The request still names ProcessId 1, so the refusal shows that the check uses the
        // process the document itself belongs to.
        Assert.Equal(ResponseCode.Forbidden, response.ResponseCode);
        // Name and size stay pay.pdf and 5 in both branches, so a refused edit writes nothing.
        Assert.Equal("pay.pdf|5", world.Scalar("SELECT DocumentName || '|' || DocumentSize FROM ATDocument WHERE DocumentId = 2"));
    }

    [Fact]
    public async Task UpdatesTheTemplateFieldsOfADocument()
    {
        using var world = new World();

        // Template field values live in a table named ATD_ plus the template name, keyed by
        // DocumentID.
        await world.Get<IDocumentService>().UpdateDocumentFields("alice", new UpdateDocumentFieldListRequest
        {
            DocumentId = 1, DocumentTemplateId = 1, DocumentTemplateName = "DefaultTemplate",
            FieldsToUpdate = [new() { FieldName = "Description", FieldValue = "changed", FieldType = ATDocumentFieldType.String }]
        });

        Assert.Equal("changed", world.Scalar("SELECT Description FROM ATD_DefaultTemplate WHERE DocumentID = 1"));
    }

    [Fact]
    public async Task AddsADocumentWithItsFieldsInTheTemplateTable()
    {
        using var world = new World();
        var request = new AddDocumentRequest { ProcessId = 1, WorkItemId = 7, DocumentName = "b.pdf", DocumentTemplateId = 1, DocumentTemplateName = "DefaultTemplate",
            DocumentFile = [1, 2], DisplayOrder = 2, Fields = [new() { FieldName = "Description", FieldValue = "added" }] };
        Assert.True(world.Get<IValidator<AddDocumentRequest>>().Validate(request).IsValid);

        var added = (await world.Get<IDocumentService>().AddDocument("alice", request)).Result;

        // The new document reports the template's fields with the same editability as scan.pdf:
        // Description is editable and DocDate is not.
        Assert.Equal([true, false], added.DocumentTemplateFields.Select(f => f.IsEditable));
        Assert.Equal("added", world.Scalar($"SELECT Description FROM ATD_DefaultTemplate WHERE DocumentID = {added.DocumentId}"));
        // The request carried WorkItemId 7, yet the stored WorkItemId is 1, the work item behind
        // reference 7.
        Assert.Equal(1, world.Scalar($"SELECT WorkItemId FROM ATDocument WHERE DocumentId = {added.DocumentId}"));
    }

    /// <summary>
    /// left is the row count expected afterwards. A plain delete keeps document 1 marked with
    /// ReviewStatusId 10 and keeps its template row, giving 1 and 1. A permanent delete removes
    /// both, giving 0 and 0.
    /// </summary>
    [Theory]
    [InlineData(false, 1)]
    [InlineData(true, 0)]
    public async Task DeletesADocumentMarkedOrForGood(bool permanently, int left)
    {
        using var world = new World();

        Assert.True((await world.Get<IDocumentService>().DeleteDocument("alice", 1, permanently)).Success);

        Assert.Equal(left, world.Scalar("SELECT COUNT(*) FROM ATDocument WHERE ReviewStatusId = 10"));
        Assert.Equal(left, world.Scalar("SELECT COUNT(*) FROM ATD_DefaultTemplate"));
    }
}
