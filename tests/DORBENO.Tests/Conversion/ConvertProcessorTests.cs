/*
 * Tests the Convert event processor and the cover sheet template on a fresh database. Each case
 * seeds a process with one conversion definition, stores documents for work item 1, runs the
 * processor resolved by event type, then reads every ATDocument row back as a name and its bytes.
 * Source files are made in memory with System.Drawing, a hand-built Word package and PdfSharp.
 * Results are checked with PdfPig text and images, or by decoding the TIFF. Seed inserts the
 * source type first and the target second, so the definition converts type 1 into type 2.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO.Compression;
using System.Text;
using System.Xml.Linq;
using DORBENO.Core;
using DORBENO.Core.Enums;
using DORBENO.Core.Models.Processing;
using DORBENO.Server.Enums;
using DORBENO.Server.Extensions;
using DORBENO.Server.Models;
using DORBENO.Server.Models.DocumentConversion;
using DORBENO.Server.Utils;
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
        // Source becomes document type 1 and target type 2; the source file gets display order 1.
        Seed(db, source, target);
        AddDocument(db, "source." + source, Source(source), 1);

        await Process(db);

        var documents = Documents(db);
        // The source document stays, since replace is off, and the converted document takes its
        // base name with the target extension.
        Assert.Contains("source." + source, documents.Keys);
        if (target == "pdf")
        {
            using var pdf = PdfDocument.Open(documents["source.pdf"]);
            var page = pdf.GetPage(1);
            // A picture source must come out as an embedded image, and a text source as page text
            // containing Hello.
            Assert.True(source is "png" or "tiff" ? page.GetImages().Any() : page.Text.Contains("Hello"));
        }
        else
        {
            using var tiff = Image.FromStream(new MemoryStream(documents["source.tiff"]));
            Assert.Equal(ImageFormat.Tiff, tiff.RawFormat);
            Assert.Equal(1, tiff.GetFrameCount(FrameDimension.Page));
            // A non-picture source must render one A4 page: 595.28 points at 200 dpi is 595.28
            // times 200 / 72, about 1653.6 pixels, checked to within one pixel.
            if (source != "png")
                Assert.Equal(595.28 * 200 / 72, tiff.Width, 1.0); // an A4 page, rendered at the 200 dpi it is tagged with
        }
    }

    // a definition whose source type is empty converts each document by its own extension, each that has content (not a link)
    [Fact]
    public async Task EmptySourceTypeConvertsEachDocumentByItsExtension()
    {
        using var db = new TestDatabase();
        Seed(db, "", "pdf");
        AddDocument(db, "letter.html", Encoding.UTF8.GetBytes("<p>Hello</p>"), 1);
        // A linked document has DocumentLink set and no Document bytes, and it gets no converted
        // copy.
        Execute(db, "INSERT INTO ATDocument (DocumentName, CabinetId, WorkItemId, DocumentSize, DocumentLink) VALUES ('link.html', 1, 1, 0, 'link.html')");

        await Process(db);

        // Sorted, so the check ignores row order; only letter.pdf is added.
        Assert.Equal(["letter.html", "letter.pdf", "link.html"], Documents(db).Keys.Order());
    }

    // a token wider than the page (base64 data, say) is broken across lines: all of it is drawn, none beyond the right margin
    [Theory]
    [InlineData("pdf")]
    [InlineData("tiff")]
    public async Task XmlTokenWiderThanThePageIsBrokenAcrossLines(string target)
    {
        // 300 bytes encode to 400 base64 characters with no spaces, a single token wider than one
        // line of the page.
        var token = System.Convert.ToBase64String(Enumerable.Range(0, 300).Select(i => (byte)i).ToArray());
        using var db = new TestDatabase();
        Seed(db, "xml", target);
        AddDocument(db, "data.xml", Encoding.UTF8.GetBytes($"<data>{token}</data>"), 1);

        await Process(db);

        var converted = Documents(db)["data." + target];
        if (target == "pdf")
        {
            using var pdf = PdfDocument.Open(converted);
            var page = pdf.GetPage(1);
            Assert.Contains(token, page.Text);
            // Every character of the token appears in the page text, and every glyph ends at least
            // 40 points short of the right edge.
            Assert.All(page.Letters, letter => Assert.True(letter.GlyphRectangle.Right < page.Width - 40));
        }
        else
        {
            using var tiff = new Bitmap(new MemoryStream(converted));
            // 40 points at 200 dpi is 8000 / 72, which is 111 pixels in integer arithmetic, so the
            // scan covers the rightmost 111 columns.
            var margin = tiff.Width - 40 * 200 / 72; // at 200 dpi
            // Any opaque pixel darker than half brightness in that strip would be ink past the
            // margin.
            Assert.DoesNotContain(Enumerable.Range(margin, tiff.Width - margin).SelectMany(x => Enumerable.Range(0, tiff.Height).Select(y => tiff.GetPixel(x, y))),
                pixel => pixel.A > 0 && pixel.GetBrightness() < 0.5);
        }
    }

    // a placeholder in a table cell is filled there, with its barcode line below it
    [Theory]
    [InlineData("{WorkItemId}", new[] { "1", "1" })]
    [InlineData("{FolderFieldName}: {FolderFieldValue}", new[] { "Customer: ACME", "Customer: ACME" })]
    public async Task CoverSheetFillsAPlaceholderInATableCell(string placeholder, string[] cell)
    {
        // A unique temp path for the template file the processor reads; it is deleted after the
        // call.
        var template = Path.Combine(Path.GetTempPath(), $"cover-{Guid.NewGuid():N}.docx");
        File.WriteAllBytes(template, Docx($"<w:tbl><w:tr><w:tc><w:p><w:r><w:t>{placeholder}</w:t></w:r></w:p></w:tc></w:tr></w:tbl>"));

        var word = await CoverSheetProcessor.ProcessTemplateAsync(template, new CoverSheetTemplateData
            { WorkItemId = 1, WorkItemName = "WI-1", FolderFields = [new FolderField("Customer", "ACME")], BarcodeFont = ATBarcodeFont.LibreBarcode128 });
        File.Delete(template);

        using var zip = new ZipArchive(new MemoryStream(word));
        XNamespace w = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";
        var tableCell = XDocument.Load(zip.GetEntry("word/document.xml")!.Open()).Descendants(w + "tc").Single();
        // Lists the paragraphs of the single table cell, each with its text runs joined: the
        // filled text first, then the barcode line carrying the same text.
        Assert.Equal(cell, tableCell.Elements(w + "p").Select(p => string.Concat(p.Descendants(w + "t").Select(t => t.Value))));
    }

    [Fact]
    public async Task CoverSheetPrecedesEachConvertedDocumentWithTheWorkItemAndItsFolderFields()
    {
        using var db = new TestDatabase();
        Seed(db, "html", "pdf", coverSheet: true);
        // Field 1 of process 1 is Customer, with the string value ACME for work item 1. In Seed,
        // coverSheet also turns on barcodes.
        Execute(db, @"INSERT INTO ATFieldDefinition (ProcessID, [Index], FieldName, Locked) VALUES (1, 1, 'Customer', 0);
            INSERT INTO ATFieldInstanceString (FieldID, FieldValue, WorkItemID) VALUES (1, 'ACME', 1)");
        AddDocument(db, "letter.html", Encoding.UTF8.GetBytes("<p>Hello</p>"), 1);

        await Process(db);

        using var pdf = PdfDocument.Open(Documents(db)["letter.pdf"]);
        // Two pages: the cover sheet first, then the converted letter.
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
        // With replace on, both html originals are gone and only the merged file remains, named
        // after work item WI-1.
        Assert.Equal(["Merged_WI-1.pdf"], documents.Keys);
        using var pdf = PdfDocument.Open(documents["Merged_WI-1.pdf"]);
        // b.html sorts first by descending name, so Beta's page comes before Alpha's even though
        // a.html has the lower display order.
        Assert.Equal(["Beta", "Alpha"], pdf.GetPages().Select(p => p.GetWords().Last().Text));
    }

    /// <summary>
    /// Builds its own container on the test configuration and runs the processor in a scope for
    /// work item 1 at event 1. The event must report success.
    /// </summary>
    private static async Task Process(TestDatabase db)
    {
        var services = new ServiceCollection();
        services.AddSingleton<IConfiguration>(db.Configuration);
        services.AddSingleton<ILogger>(new LoggerConfiguration().CreateLogger());
        services.RegisterDependencies(db.Configuration);
        using var provider = services.BuildServiceProvider();
        using var scope = provider.CreateScope();
        // The Convert processor is registered under its event type as the key.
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

    /// <summary>
    /// DocumentSize holds the byte length of the file stored in Document.
    /// </summary>
    private static void AddDocument(TestDatabase db, string name, byte[] file, int displayOrder) =>
        Execute(db, "INSERT INTO ATDocument (DocumentName, CabinetId, WorkItemId, DocumentSize, DisplayOrder, Document) VALUES (@name, 1, 1, @size, @order, @file)",
            ("@name", name), ("@size", file.Length), ("@order", displayOrder), ("@file", file));

    /// <summary>
    /// Parameters are bound with AddWithValue, so bools go in as bit, ints as int and strings as
    /// nvarchar.
    /// </summary>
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
            documents[reader.GetString(0)] = reader[1] as byte[];
        return documents;
    }

    // small files of each source type, made here
    private static byte[] Source(string type) => type switch
    {
        "png" => Picture(ImageFormat.Png),
        "tiff" => Picture(ImageFormat.Tiff),
        "html" => Encoding.UTF8.GetBytes("<html><body><p>Hello HTML</p></body></html>"),
        "xml" => Encoding.UTF8.GetBytes("<note><text>Hello XML</text></note>"),
        "docx" => Docx("<w:p><w:r><w:t>Hello Word</w:t></w:r></w:p>"),
        _ => Pdf()
    };

    /// <summary>
    /// Small and solid red, so the tests check only that an image comes out, not what it shows.
    /// </summary>
    private static byte[] Picture(ImageFormat format)
    {
        using var bitmap = new Bitmap(40, 20);
        using (var graphics = Graphics.FromImage(bitmap))
            graphics.Clear(Color.Red);
        using var stream = new MemoryStream();
        bitmap.Save(stream, format);
        return stream.ToArray();
    }

    /// <summary>
    /// A package holding only word/document.xml, with the body wrapped in the WordprocessingML
    /// namespace. The zip is disposed before ToArray so that its central directory is written.
    /// </summary>
    private static byte[] Docx(string body)
    {
        using var stream = new MemoryStream();
        using (var zip = new ZipArchive(stream, ZipArchiveMode.Create))
        using (var writer = new StreamWriter(zip.CreateEntry("word/document.xml").Open()))
            writer.Write($"<w:document xmlns:w=\"http://schemas.openxmlformats.org/wordprocessingml/2006/main\"><w:body>{body}</w:body></w:document>");
        return stream.ToArray();
    }

    /// <summary>
    /// One page with a black rectangle and no text, so a PDF source is checked only for the TIFF
    /// page it produces.
    /// </summary>
    private static byte[] Pdf()
    {
        using var document = new PdfSharp.Pdf.PdfDocument();
        using (var graphics = XGraphics.FromPdfPage(document.AddPage()))
            graphics.DrawRectangle(XBrushes.Black, 50, 50, 200, 100);
        using var stream = new MemoryStream();
        // Passing false leaves the stream open for ToArray.
        document.Save(stream, false);
        return stream.ToArray();
    }
}
