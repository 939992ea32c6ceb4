/*
 * Converts a DOC or DOCX file to PDF. DocIO loads the bytes with the format detected from their
 * content, DocIORenderer lays the document out as PDF, and the result is saved to memory and
 * returned. Every object is disposed when the method ends, and failures propagate without
 * wrapping.
 */
using Syncfusion.DocIO;
using Syncfusion.DocIO.DLS;
using Syncfusion.DocIORenderer;

namespace DORBENO.Server.Utils.Converter.PdfConverter;

public class WordFileToPdfConverter : IFileConverter
{
    private static readonly HashSet<string> Extensions = new(StringComparer.OrdinalIgnoreCase)
    {
        "doc",
        "docx"
    };

    public bool CanConvert(string sourceFileExtension, string targetFileExtension) =>
      Extensions.Contains(sourceFileExtension) &&
      string.Equals(targetFileExtension, "pdf", StringComparison.OrdinalIgnoreCase);

    public async Task<byte[]> ConvertAsync(byte[] inputFile)
    {
        using var docStream = new MemoryStream(inputFile);
        using var wordDocument = new WordDocument(docStream, FormatType.Automatic);
        using var renderer = new DocIORenderer();
        using var pdfDocument = renderer.ConvertToPDF(wordDocument);

        using var pdfStream = new MemoryStream();
        pdfDocument.Save(pdfStream);
        pdfDocument.Close(true);

        return await Task.FromResult(pdfStream.ToArray());
    }
}
