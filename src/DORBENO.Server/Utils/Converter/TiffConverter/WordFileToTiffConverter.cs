/*
 * Converts a DOC or DOCX to a multi-page TIFF in two steps. First, DocIO and DocIORenderer lay the
 * document out as an in-memory PDF. Then those PDF bytes go to PdfToTiffConverter, which renders
 * each page at 200 dpi. Any failure, including those already wrapped by the PDF-to-TIFF step, is
 * rethrown as InvalidOperationException with a Word-specific prefix.
 */
using Syncfusion.DocIO;
using Syncfusion.DocIO.DLS;
using Syncfusion.DocIORenderer;
using Syncfusion.Pdf;

namespace DORBENO.Server.Utils.Converter.TiffConverter;

internal class WordFileToTiffConverter : IFileConverter
{
    private static readonly HashSet<string> Extensions = new(StringComparer.OrdinalIgnoreCase)
    {
        "doc",
        "docx"
    };

    public bool CanConvert(string sourceFileExtension, string targetFileExtension) =>
        Extensions.Contains(sourceFileExtension) &&
        string.Equals(targetFileExtension, "tiff", StringComparison.OrdinalIgnoreCase);

    public async Task<byte[]> ConvertAsync(byte[] inputFile)
    {
        try
        {
            using var docStream = new MemoryStream(inputFile);
            using var wordDocument = new WordDocument(docStream, FormatType.Automatic);
            using var renderer = new DocIORenderer();
            using var pdfDocument = renderer.ConvertToPDF(wordDocument);
            using var pdfStream = new MemoryStream();
            pdfDocument.Save(pdfStream);
            pdfDocument.Close(true);

            return await PdfToTiffConverter.ConvertAsync(pdfStream.ToArray());
        }
        catch (Exception ex)
        {
            throw new InvalidOperationException("Error converting Word document to TIFF: " + ex.Message, ex);
        }
    }
}
