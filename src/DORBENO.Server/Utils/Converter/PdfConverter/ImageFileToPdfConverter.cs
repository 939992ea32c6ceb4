/*
 * Turns one JPEG or PNG image into a single-page PDF whose page matches the image's size, shrunk
 * so neither side exceeds 2500. Margins are zero, so the image fills the whole page. CanConvert
 * accepts only these extensions with a pdf target, ignoring case. ConvertAsync does its work
 * synchronously and returns a completed task, and errors from loading or saving propagate without
 * being wrapped.
 */
using Syncfusion.Drawing;
using Syncfusion.Pdf;
using Syncfusion.Pdf.Graphics;

namespace DORBENO.Server.Utils.Converter.PdfConverter;

public class ImageFileToPdfConverter : IFileConverter
{
    private static readonly HashSet<string> Extensions = new(StringComparer.OrdinalIgnoreCase)
    {
        "jpeg",
        "jpg",
        "png"
    };

    public bool CanConvert(string sourceFileExtension, string targetFileExtension) =>
       Extensions.Contains(sourceFileExtension) &&
       string.Equals(targetFileExtension, "pdf", StringComparison.OrdinalIgnoreCase);

    public async Task<byte[]> ConvertAsync(byte[] inputFile)
    {
        using var imageStream = new MemoryStream(inputFile);
        using var document = new PdfDocument();

        // Load the image
        PdfImage image = PdfImage.FromStream(imageStream);

        // Get image dimensions
        SizeF imageSize = image.PhysicalDimension;

        // Calculate scaled page size
        SizeF pageSize = GetScaledPageSize(imageSize, maxDimension: 2500);

        // Set document settings
        document.PageSettings.Margins.All = 0;
        document.PageSettings.Width = pageSize.Width;
        document.PageSettings.Height = pageSize.Height;

        // Add a page and draw the image
        PdfPage page = document.Pages.Add();
        page.Graphics.DrawImage(image, new RectangleF(PointF.Empty, pageSize));

        // Save to stream
        using var pdfStream = new MemoryStream();
        document.Save(pdfStream);
        document.Close(true);

        return await Task.FromResult(pdfStream.ToArray());
    }

    /// <summary>
    /// Scales down only, keeping the aspect ratio by dividing the limit by the longer side. A 5000
    /// by 2000 image gives factor 0.5 and becomes 2500 by 1000, while 2000 by 1500 is returned
    /// unchanged.
    /// </summary>
    private SizeF GetScaledPageSize(SizeF originalSize, float maxDimension)
    {
        float width = originalSize.Width;
        float height = originalSize.Height;

        if (width <= maxDimension && height <= maxDimension)
            return originalSize; // No scaling needed

        float scaleFactor = maxDimension / Math.Max(width, height);
        return new SizeF(width * scaleFactor, height * scaleFactor);
    }
}
