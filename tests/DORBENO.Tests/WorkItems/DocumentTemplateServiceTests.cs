using DORBENO.Core.Enums;
using DORBENO.Core.Models.Request;
using DORBENO.Core.Services;

namespace DORBENO.Tests.WorkItems;

public class DocumentTemplateServiceTests
{
    [Fact]
    public async Task ListsAndGetsTemplates()
    {
        using var world = new World();
        // Adds an ATRightAllowRight row and links it to process World.P in
        // ATProcessDocumentTemplateRight before any template call.
        world.Exec($"INSERT INTO ATRightAllowRight (Id) VALUES (10); INSERT INTO ATProcessDocumentTemplateRight VALUES ('{World.P}', 10, '00000000-0000-0000-0000-0000000000CA')");
        var service = world.Get<IDocumentTemplateService>();

        // The listing names its template through CabinetName and gives the type both as the enum
        // and as text.
        var listed = Assert.Single((await service.ListDocumentTemplates(new BaseRequest { UserName = "alice" })).Result);
        Assert.Equal(("DefaultTemplate", ATTemplateType.Document, "Document"), (listed.CabinetName, listed.TemplateTypeId, listed.TemplateTypeName));

        var whole = (await service.GetDocumentTemplateDataById(new GetDocumentTemplateRequest { UserName = "alice", TemplateId = 1 })).Result;
        Assert.Equal(["Description", "DocDate"], whole.Fields.Select(f => f.Name));

        // The limited view is requested per process and group, here World.P and World.Clerks. It
        // reports view and edit rights per field: both fields can be viewed, but only Description
        // can be edited.
        var limited = Assert.Single((await service.GetLimitDocumentTemplatesDataById(new GetDocumentLimitTemplatesRequest { ProcessId = Guid.Parse(World.P), GroupId = Guid.Parse(World.Clerks) })).Result);
        Assert.Equal([("Description", true, true), ("DocDate", true, false)], limited.Fields.Select(f => (f.FieldName, f.AllowedToView, f.AllowedToEdit)));

        var fields = (await service.GetDocumentTemplateFieldsById(new GetDocumentTemplateRequest { UserName = "alice", TemplateId = 1 })).Result;
        // The field list maps DocDate to the Date type and marks it as not editable.
        Assert.Equal([("Description", ATDocumentFieldType.String, true), ("DocDate", ATDocumentFieldType.Date, false)], fields.Fields.Select(f => (f.FieldName, f.FieldType, f.IsEditable)));
    }

    [Fact]
    public async Task CreatesATemplateWithItsTableAndUpdatesItsColumns()
    {
        using var world = new World();
        var service = world.Get<IDocumentTemplateService>();

        // Creating Invoice also creates table ATD_Invoice, which the insert below writes to.
        await service.CreateDocumentTemplate(new CreateDocumentTemplateRequest
        {
            TemplateName = "Invoice", Description = "Invoices", TemplateType = ATTemplateType.Document,
            Fields = [new() { Name = "Amount", FieldType = ATDocumentFieldType.Number, IsNullable = true }, new() { Name = "Ref", FieldType = ATDocumentFieldType.String, Size = 20, DefaultValue = "n/a" }]
        });
        // Ref is left out of the insert, so its DefaultValue n/a fills the column.
        world.Exec("INSERT INTO ATD_Invoice (DocumentId, Amount) VALUES (1, 12.5)");
        Assert.Equal("n/a", world.Scalar("SELECT Ref FROM ATD_Invoice"));

        var id = Convert.ToInt32(world.Scalar("SELECT CabinetID FROM ATDocumentCabinet WHERE CabinetName = 'Invoice'"));
        await world.Get<IDocumentTemplateService>().UpdateDocumentCabinet(new UpdateDocumentTemplateRequest
        {
            TemplateId = id, TemplateName = "Invoice", Description = "Invoices", TemplateType = ATTemplateType.Document,
            Fields = [new() { Name = "Amount", FieldType = ATDocumentFieldType.Number, IsNullable = true }, new() { Name = "Due", FieldType = ATDocumentFieldType.Date, IsNullable = true }]
        });
        // The update replaced Ref with Due, so the columns in table order become
        // InstanceId,DocumentId,Amount,Due. The stored definitions follow the same field list.
        Assert.Equal("InstanceId,DocumentId,Amount,Due", world.Scalar("SELECT group_concat(name) FROM pragma_table_info('ATD_Invoice')"));
        Assert.Equal("Amount,Due", world.Scalar($"SELECT group_concat(FieldName) FROM ATDocumentCabinetDef WHERE CabinetID = {id}"));
    }

    [Fact]
    public async Task UpdatesATemplatesNameWithItsTable()
    {
        using var world = new World();
        // Each call builds a new field object, so the create and update requests share no
        // instance.
        DocumentTemplateField Amount() => new() { Name = "Amount", FieldType = ATDocumentFieldType.Number, IsNullable = true };
        await world.Get<IDocumentTemplateService>().CreateDocumentTemplate(new CreateDocumentTemplateRequest
            { TemplateName = "Invoice", Description = "Invoices", TemplateType = ATTemplateType.Document, Fields = [Amount()] });
        world.Exec("INSERT INTO ATD_Invoice (DocumentId, Amount) VALUES (1, 12.5)");
        var id = Convert.ToInt32(world.Scalar("SELECT CabinetID FROM ATDocumentCabinet WHERE CabinetName = 'Invoice'"));

        await world.Get<IDocumentTemplateService>().UpdateDocumentCabinet(new UpdateDocumentTemplateRequest
        {
            TemplateId = id, TemplateName = "Bill", Description = "Invoices", TemplateType = ATTemplateType.Document,
            Fields = [Amount(), new() { Name = "Due", FieldType = ATDocumentFieldType.Date, IsNullable = true }]
        });
        // Renaming to Bill moves the data to ATD_Bill, which also gains the Due column.
        Assert.Equal("InstanceId,DocumentId,Amount,Due", world.Scalar("SELECT group_concat(name) FROM pragma_table_info('ATD_Bill')"));
        // The row inserted under the old name keeps Amount 12.5. Convert.ToDecimal compares by
        // value whatever numeric type Scalar returns.
        Assert.Equal(12.5m, Convert.ToDecimal(world.Scalar("SELECT Amount FROM ATD_Bill WHERE DocumentId = 1")));
    }
}
