/*
 * Runs the importer program's data services against a seeded test database and checks what they
 * read and write. Importer builds a container like the importer's own, and each test seeds its
 * rows before resolving services from it. The last test creates a work item through the service
 * and then finds it with the query the agent uses to pick up new work. That ties the importer's
 * writes to the agent's reads.
 */
using DORBENO.Core.Enums;
using DORBENO.Core.Models.Request;
using DORBENO.DatabaseAccess.Extensions;
using DORBENO.Importer.Abstractions.Interfaces;
using DORBENO.Importer.Abstractions.Services;
using DORBENO.Services.ImporterService;
using Microsoft.Extensions.DependencyInjection;
using Serilog;
using static DORBENO.Tests.Admin.AdminSeed;

namespace DORBENO.Tests.Admin;

public class ImporterServicesTests
{
    // the importer program's container: the database access and its data services
    private static ServiceProvider Importer(TestDatabase db)
    {
        // The logger is a default Serilog configuration with no sinks, so services can log without
        // output.
        var services = new ServiceCollection();
        services.AddSingleton<ILogger>(new LoggerConfiguration().CreateLogger());
        services.AddMemoryCache();
        // RegisterDatabaseAccess brings in the repositories, including the general import settings
        // repository, which is not added here.
        services.RegisterDatabaseAccess(db.Configuration);
        services.AddScoped<IDocumentCabinetService, DocumentCabinetService>();
        services.AddScoped<IDocumentFieldService, DocumentFieldService>();
        services.AddScoped<IFolderFieldService, FolderFieldService>();
        services.AddScoped<IProcessService, ProcessService>();
        services.AddScoped<IWorkItemService, WorkItemService>();
        return services.BuildServiceProvider();
    }

    [Fact]
    public async Task DataServicesAnswerFromTheDatabase()
    {
        using var db = new TestDatabase();
        // Only cabinet 2, Contracts, gets field definitions, and only process 2, Billing version
        // 2, gets a folder field.
        Sql(db, AgentRow + Process + @"
            INSERT INTO ATDocumentCabinetDef (CabinetID, FieldName, FieldDataType, FieldSize) VALUES (2, 'Amount', 'decimal', 18), (2, 'Party', 'nvarchar', 50);
            INSERT INTO ATFieldDefinition (ProcessID, FieldName, DataType, Locked) VALUES (2, 'Customer', 5, 0);");
        using var sp = Importer(db);

        var cabinets = sp.GetRequiredService<IDocumentCabinetService>();
        // Contracts resolves to its id, 2. A name with no cabinet is expected to give 1 rather
        // than null or an error.
        Assert.Equal((2, 1), (await cabinets.GetCabinetIdByNameAsync("Contracts"), await cabinets.GetCabinetIdByNameAsync("Unknown")));
        // Cabinets without definitions are left out, so the dictionary has the single key 2. Its
        // fields come back in insert order.
        var documentFields = Assert.Single(await sp.GetRequiredService<IDocumentFieldService>().GetValidDocumentFieldsAsync());
        Assert.Equal(2, documentFields.Key);
        Assert.Equal(new[] { "Amount:decimal", "Party:nvarchar" }, documentFields.Value.Select(f => $"{f.FieldName}:{f.FieldDataType}"));
        var folderField = Assert.Single(Assert.Single(await sp.GetRequiredService<IFolderFieldService>().GetValidFolderFieldsAsync()).Value);
        Assert.Equal((2, "Customer", 5), (folderField.ProcessId, folderField.FieldName, folderField.DataType));

        var processes = sp.GetRequiredService<IProcessService>();
        // Processes are grouped under the upper-cased name, so both Billing versions fall under
        // BILLING.
        Assert.Equal(new[] { 1, 2 }, (await processes.GetValidProcessesAsync())["BILLING"].Select(p => p.ProcessVersion));
        // With no version given, the lookup returns the highest version, Billing 2 with ProcessID
        // 2. Asking for a version that does not exist gives null.
        Assert.Equal(2, (await processes.GetProcessByNameAndVersionAsync("Billing")).ProcessID);
        Assert.Equal(1, (await processes.GetProcessByNameAndVersionAsync("Billing", 1)).ProcessID);
        Assert.Null(await processes.GetProcessByNameAndVersionAsync("Billing", 3));
    }

    [Fact]
    public async Task GeneralImportSettingsComeFromTheActiveConfiguration()
    {
        using var db = new TestDatabase();
        // Two configurations are seeded, and only the second is active. Its paths and pause are
        // the ones expected back.
        Sql(db, @"INSERT INTO ATImporterConfiguration (DocumentPath, LogPath, ArchivePath, ErrorPath, LoopPauseMinutes, IsActive) VALUES ('/old', '/log', '/a', '/e', 1, 0), ('/in', '/log', '/archive', '/error', 5, 1);
                  INSERT INTO ATImportDocumentType (TypeName, IsActive) VALUES ('PDF', 1), ('TIFF', 1), ('DOC', 0);");
        using var sp = Importer(db);

        var settings = await sp.GetRequiredService<IGeneralImportSettingsRepository>().GetGeneralSettingsAsync();

        Assert.Equal(("/in", "/archive", "/error", 5, 20), (settings.ImportDirs, settings.CopyLocation, settings.CopyErrorLocation, settings.PauseTimeMinutes, settings.MaxPdfSizeMB));
        // Only active document types become extensions, lower-cased, so DOC is left out.
        Assert.Equal(new[] { "pdf", "tiff" }, settings.AllowedExtensions);
        // The 20 MB limit, the 30-day copy life and the 720-hour cleanup interval are not in the
        // seeded rows, so they come from the settings repository itself.
        Assert.Equal((30, 30 * 24), (settings.CopyLife, settings.CleanupIntervalHours));
    }

    [Fact]
    public async Task CreatedWorkItemIsANewWorkItemForTheAgent()
    {
        using var db = new TestDatabase();
        Sql(db, AgentRow + Process + "INSERT INTO ATFieldDefinition (ProcessID, FieldName, DataType, Locked) VALUES (2, 'Customer', 5, 0);");
        using var sp = Importer(db);

        // FolderFieldId 1 is the Customer field defined for process 2, and importer is the user
        // that the Process seed adds.
        await sp.GetRequiredService<IWorkItemService>().CreateWorkItem(new CreateWorkItemRequest
        {
            WorkItemName = "Invoice 7",
            ProcessId = 2,
            FolderFields = [new() { FolderFieldId = 1, FolderFieldName = "Customer", FolderFieldType = FieldInstanceType.String, FolderFieldValue = "ACME" }]
        }, "importer");

        // Worker.ProcessWorkItemsAsync's SELECT, as the agent AGENT runs it for new work items
        var picked = Sql(db, @"SELECT TOP(5) wi.WorkItemId, wi.WorkItemName, wir.SourceUser, wir.QueueId, wir.SourceQueueId, wir.EventID, wir.LastAction, ed.EventTypeID, ed.EventName, ed.NextEventID, ed.ProcessID
                    FROM ATWorkItem wi
                    JOIN ATWorkItemReference wir ON wir.WorkItemId = wi.WorkItemId
                    JOIN ATEventDefinition ed on wir.EventID = ed.EventID
                    Where ed.server = @processAgent And ServerRequest = @serverRequest", ("@processAgent", "AGENT"), ("@serverRequest", (int)ServerRequest.NewWorkItem));
        var row = Assert.Single(picked);
        // Columns 1, 8 and 10 are the work item's name, its event's name and the event's process.
        // The item must sit at process 2's Start event, pending as a new work item for AGENT.
        Assert.Equal(new object[] { "Invoice 7", "Start", 2 }, new[] { row[1], row[8], row[10] });
        // A string folder field is stored in ATFieldInstanceString, and the creating user name is
        // kept on the work item.
        Assert.Equal(new object[] { "ACME", "importer" }, Assert.Single(Sql(db, "SELECT fs.FieldValue, wi.Creator FROM ATFieldInstanceString fs JOIN ATWorkItem wi ON wi.WorkItemId = fs.WorkItemID")));
    }
}
