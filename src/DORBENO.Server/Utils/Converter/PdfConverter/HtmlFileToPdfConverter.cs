using Syncfusion.HtmlConverter;
using Syncfusion.Pdf.Graphics;
using Syncfusion.Pdf;
using System.Text;

namespace DORBENO.Server.Utils.Converter.PdfConverter;

/// <summary>
/// Converts HTML files to PDF format using Syncfusion HtmlToPdfConverter.
/// </summary>
public class HtmlFileToPdfConverter : IFileConverter
{
    /// <summary>
    /// Set of supported file extensions for HTML to PDF conversion.
    /// </summary>
    private static readonly HashSet<string> Extensions = new(StringComparer.OrdinalIgnoreCase)
    {
        "html"
    };

    /// <summary>
    /// Checks if the converter can handle the specified source and target extensions.
    /// </summary>
    /// <param name="sourceFileExtension">The source file extension.</param>
    /// <param name="targetFileExtension">The target file extension.</param>
    /// <returns>True if conversion is supported, otherwise false.</returns>
    public bool CanConvert(string sourceFileExtension, string targetFileExtension) =>
        Extensions.Contains(sourceFileExtension) && string.Equals(targetFileExtension, "pdf", StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// Converts HTML file bytes to PDF file bytes using Syncfusion HtmlToPdfConverter.
    /// </summary>
    /// <param name="inputFile">The HTML file bytes to convert.</param>
    /// <returns>PDF file bytes.</returns>
    /// <exception cref="InvalidOperationException">Thrown when conversion fails.</exception>
    public async Task<byte[]> ConvertAsync(byte[] inputFile)
    {
        // Every failure, including the empty-input ArgumentException, is rethrown as
        // InvalidOperationException with the original as inner exception. The work runs
        // synchronously, and the bytes come back as a completed task.
        try
        {
            // Decode HTML content
            var inputHtml = Encoding.UTF8.GetString(inputFile);
            // Whitespace-only input counts as empty.
            if (string.IsNullOrWhiteSpace(inputHtml))
                throw new ArgumentException("HTML content cannot be null or empty.");

            // Initialize HTML-to-PDF converter
            var htmlConverter = new HtmlToPdfConverter(HtmlRenderingEngine.Blink);
            // Scripts run so that script-built content appears in the PDF; links are not made
            // clickable.
            htmlConverter.ConverterSettings.EnableJavaScript = true;
            htmlConverter.ConverterSettings.EnableHyperLink = false;
            // Zero margins, so the rendered content fills the PDF page edge to edge.
            htmlConverter.ConverterSettings.Margin = new PdfMargins()
            {
                Top = 0,
                Bottom = 0,
                Left = 0,
                Right = 0
            };

            // Convert HTML content to PDF
            using var pdfDocument = htmlConverter.Convert(inputHtml, "about:blank");
            if (pdfDocument == null)
                throw new InvalidOperationException("Failed to convert HTML to PDF: resulting document is null.");

            // Save PDF to memory stream
            using var pdfStream = new MemoryStream();
            // Saved before Close(true), which releases the document's content.
            pdfDocument.Save(pdfStream);
            pdfDocument.Close(true);

            // Extract PDF bytes
            var outputPdfBytes = pdfStream.ToArray();
            // Guards against a save that wrote nothing.
            if (outputPdfBytes.Length == 0)
                throw new InvalidOperationException("PDF conversion resulted in empty document.");

            // Return PDF bytes
            return await Task.FromResult(outputPdfBytes);
        }
        catch (Exception ex)
        {
            throw new InvalidOperationException("Error converting HTML to PDF: " + ex.Message, ex);
        }
    }
}
