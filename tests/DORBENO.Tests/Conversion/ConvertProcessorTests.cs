using System.Drawing;
using System.Drawing.Imaging;
using System.IO.Compression;
using System.Text;
using DORBENO.Core;
using DORBENO.Core.Enums;
using DORBENO.Core.Models.Processing;
using DORBENO.Server.Extensions;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using PdfSharp.Drawing;
using Serilog;
using UglyToad.PdfPig;

namespace DORBENO.Tests.Conversion;

public class ConvertProcessorTests
{
    // each path the converter factory chooses, from a one-page file of the source type, through the Convert event
    [Theory]
    [InlineData("png", "pdf")]
    [InlineData("tiff", "pdf")]
    [InlineData("html", "pdf")]
    [InlineData("docx", "pdf")]
    [InlineData("xml", "pdf")]
    [InlineData("png", "tiff")]
    [InlineData("pdf", "tiff")]
    [InlineData("html", "tiff")]
    [InlineData("docx", "tiff")]
    [InlineData("xml", "tiff")]
    public async Task ConvertEventAddsTheDocumentConvertedToTheTargetType(string source, string target)
    {
        using var db = new TestDatabase();
        Seed(db, source, target);
        AddDocument(db, "source." + source, Source(source), 1);

        await Process(db);

        var documents = Documents(db);
        Assert.Contains("source." + source, documents.Keys);
        if (target == "pdf")
        {
            using var pdf = PdfDocument.Open(documents["source.pdf"]);
            var page = pdf.GetPage(1);
            Assert.True(source is "png" or "tiff" ? page.GetImages().Any() : page.Text.Contains("Hello"));
        }
        else
        {
            using var tiff = Image.FromStream(new MemoryStream(documents["source.tiff"]));
            Assert.Equal(ImageFormat.Tiff, tiff.RawFormat);
            Assert.Equal(1, tiff.GetFrameCount(FrameDimension.Page));
        }
    }

    [Fact]
    public async Task CoverSheetPrecedesEachConvertedDocumentWithTheWorkItemAndItsFolderFields()
    {
        using var db = new TestDatabase();
        Seed(db, "html", "pdf", coverSheet: true);
        Execute(db, @"INSERT INTO ATFieldDefinition (ProcessID, [Index], FieldName, Locked) VALUES (1, 1, 'Customer', 0);
            INSERT INTO ATFieldInstanceString (FieldID, FieldValue, WorkItemID) VALUES (1, 'ACME', 1)");
        AddDocument(db, "letter.html", Encoding.UTF8.GetBytes("<p>Hello</p>"), 1);

        await Process(db);

        using var pdf = PdfDocument.Open(Documents(db)["letter.pdf"]);
        Assert.Equal(2, pdf.NumberOfPages);
        var cover = string.Join(" ", pdf.GetPage(1).GetWords().Select(w => w.Text));
        Assert.Contains("Work item ID: 1 1 Work item name: WI-1 WI-1 Customer: ACME Customer: ACME", cover); // each with its barcode line
        Assert.Contains("Hello", pdf.GetPage(2).Text);
    }

    [Fact]
    public async Task MergeJoinsTheConvertedDocumentsInTheDefinitionsOrderAndReplacesTheOriginals()
    {
        using var db = new TestDatabase();
        Seed(db, "html", "pdf", merge: true, replace: true); // merge order 2: by document name, descending
        AddDocument(db, "a.html", Encoding.UTF8.GetBytes("<p>Alpha</p>"), 1);
        AddDocument(db, "b.html", Encoding.UTF8.GetBytes("<p>Beta</p>"), 2);

        await Process(db);

        var documents = Documents(db);
        Assert.Equal(["Merged_WI-1.pdf"], documents.Keys);
        using var pdf = PdfDocument.Open(documents["Merged_WI-1.pdf"]);
        Assert.Equal(["Beta", "Alpha"], pdf.GetPages().Select(p => p.GetWords().Last().Text));
    }

    private static async Task Process(TestDatabase db)
    {
        var services = new ServiceCollection();
        services.AddSingleton<IConfiguration>(db.Configuration);
        services.AddSingleton<ILogger>(new LoggerConfiguration().CreateLogger());
        services.RegisterDependencies(db.Configuration);
        using var provider = services.BuildServiceProvider();
        using var scope = provider.CreateScope();
        var processor = scope.ServiceProvider.GetRequiredKeyedService<IEventProcessor>(ATEventType.Convert);
        Assert.True(await processor.ProcessEventAsync(new EventModel { WorkItemId = 1, WorkItemName = "WI-1", CurrentEventId = 1, NextEventId = 1 }, 1));
    }

    // process 1 with work item 1, a cabinet, the two document types, merge orders and a barcode font; convert event 1 runs template 1,
    // whose one definition converts source to target
    private static void Seed(TestDatabase db, string source, string target, bool merge = false, bool coverSheet = false, bool replace = false) =>
        Execute(db, @"INSERT INTO ATTemplateType (Name) VALUES ('Cabinet');
            INSERT INTO ATDocumentCabinet (CabinetName) VALUES ('Documents');
            INSERT INTO ATDocumenctReviewStatus (Name) VALUES ('New');
            INSERT INTO ATProcessDefinition (ProcessName, ProcessVersion, Status, ProcessType, ObjectId) VALUES ('Process', 1, 1, 1, NEWID());
            INSERT INTO ATWorkItem (WorkItemName, Priority, ProcessID) VALUES ('WI-1', 1, 1);
            INSERT INTO ATEventType (Description) VALUES ('Convert');
            INSERT INTO ATEventDefinition (ProcessID, EventName, EventTypeID, ProcessAtServer) VALUES (1, 'Convert', 1, 1);
            INSERT INTO ATTemplates (Name, ProcessId, TemplateTypeId) VALUES ('Conversion', 1, 1);
            INSERT INTO ATImportDocumentType (TypeName) VALUES (@source), (@target);
            INSERT INTO ATMergeOrder (Name) VALUES ('DocumentNameAsc'), ('DocumentNameDesc');
            INSERT INTO ATBarcodeFont (Name) VALUES ('Libre Barcode 128');
            INSERT INTO ATConvertEvent (EventId, TemplateId, [Order]) VALUES (1, 1, 1);
            INSERT INTO ATConvertDefinition (ProcessID, TemplateId, SourceDocTypeId, ExportDocTypeId, MergeOrderId, MergeDocs, CoverSheet, Barcodes, BarcodesFontId, ReplaceDocument)
            VALUES (1, 1, 1, 2, 2, @merge, @coverSheet, @coverSheet, 1, @replace)",
            ("@source", source), ("@target", target), ("@merge", merge), ("@coverSheet", coverSheet), ("@replace", replace));

    private static void AddDocument(TestDatabase db, string name, byte[] file, int displayOrder) =>
        Execute(db, "INSERT INTO ATDocument (DocumentName, CabinetId, WorkItemId, DocumentSize, DisplayOrder, Document) VALUES (@name, 1, 1, @size, @order, @file)",
            ("@name", name), ("@size", file.Length), ("@order", displayOrder), ("@file", file));

    private static void Execute(TestDatabase db, string sql, params (string Name, object Value)[] parameters)
    {
        using var connection = new SqlConnection(db.ConnectionString);
        connection.Open();
        using var command = new SqlCommand(sql, connection);
        foreach (var (name, value) in parameters)
            command.Parameters.AddWithValue(name, value);
        command.ExecuteNonQuery();
    }

    private static Dictionary<string, byte[]> Documents(TestDatabase db)
    {
        using var connection = new SqlConnection(db.ConnectionString);
        connection.Open();
        using var reader = new SqlCommand("SELECT DocumentName, Document FROM ATDocument", connection).ExecuteReader();
        var documents = new Dictionary<string, byte[]>();
        while (reader.Read())
            documents[reader.GetString(0)] = (byte[])reader[1];
        return documents;
    }

    // small files of each source type, made here
    private static byte[] Source(string type) => type switch
    {
        "png" => Picture(ImageFormat.Png),
        "tiff" => Picture(ImageFormat.Tiff),
        "html" => Encoding.UTF8.GetBytes("<html><body><p>Hello HTML</p></body></html>"),
        "xml" => Encoding.UTF8.GetBytes("<note><text>Hello XML</text></note>"),
        "docx" => Docx("Hello Word"),
        _ => Pdf()
    };

    private static byte[] Picture(ImageFormat format)
    {
        using var bitmap = new Bitmap(40, 20);
        using (var graphics = Graphics.FromImage(bitmap))
            graphics.Clear(Color.Red);
        using var stream = new MemoryStream();
        bitmap.Save(stream, format);
        return stream.ToArray();
    }

    private static byte[] Docx(string text)
    {
        using var stream = new MemoryStream();
        using (var zip = new ZipArchive(stream, ZipArchiveMode.Create))
        using (var writer = new StreamWriter(zip.CreateEntry("word/document.xml").Open()))
            writer.Write($"<w:document xmlns:w=\"http://schemas.openxmlformats.org/wordprocessingml/2006/main\"><w:body><w:p><w:r><w:t>{text}</w:t></w:r></w:p></w:body></w:document>");
        return stream.ToArray();
    }

    private static byte[] Pdf()
    {
        using var document = new PdfSharp.Pdf.PdfDocument();
        using (var graphics = XGraphics.FromPdfPage(document.AddPage()))
            graphics.DrawRectangle(XBrushes.Black, 50, 50, 200, 100);
        using var stream = new MemoryStream();
        document.Save(stream, false);
        return stream.ToArray();
    }
}
