/*
 * Rasterises each PDF page to a bitmap and packs the bitmaps into a multi-page TIFF. The internal
 * converter only forwards to the static PdfToTiffConverter, which the Word and XML TIFF converters
 * also call after producing a PDF. The PDF bytes are opened twice, each over its own stream:
 * PdfLoadedDocument supplies the page count and sizes, and PdfToImageConverter does the rendering.
 */
using Syncfusion.Pdf.Parsing;
using Syncfusion.PdfToImageConverter;
using System.Drawing;
using System.Collections.Generic;
using System.Linq;

namespace DORBENO.Server.Utils.Converter.TiffConverter;

internal class PdfFileToTiffConverter : IFileConverter
{
    private static readonly HashSet<string> Extensions = new(StringComparer.OrdinalIgnoreCase)
    {
        "pdf"
    };

    public bool CanConvert(string sourceFileExtension, string targetFileExtension) =>
        Extensions.Contains(sourceFileExtension) &&
        string.Equals(targetFileExtension, "tiff", StringComparison.OrdinalIgnoreCase);

    public async Task<byte[]> ConvertAsync(byte[] inputFile)
    {
        try
        {
            return await PdfToTiffConverter.ConvertAsync(inputFile);
        }
        catch (Exception ex)
        {
            throw new InvalidOperationException("Error converting PDF to TIFF: " + ex.Message, ex);
        }
    }
}

public static class PdfToTiffConverter
{
    public static async Task<byte[]> ConvertAsync(byte[] pdfBytes, int dpi = 200)
    {
        // These argument checks sit outside the try, so direct callers see an ArgumentException.
        // Through the internal converter, they arrive wrapped in an InvalidOperationException.
        if (pdfBytes == null || pdfBytes.Length == 0)
            throw new ArgumentException("PDF bytes cannot be null or empty.", nameof(pdfBytes));
        if (dpi <= 0)
            throw new ArgumentException("DPI must be greater than 0.", nameof(dpi));

        try
        {
            using var pdfStream = new MemoryStream(pdfBytes);
            using var pdfDocument = new PdfLoadedDocument(pdfStream);

            using var converterStream = new MemoryStream(pdfBytes);
            var pdfConverter = new PdfToImageConverter(converterStream);

            var imageStreams = new List<Stream>();
            var bitmaps = new List<Bitmap>();

            try
            {
                for (int i = 0; i < pdfDocument.Pages.Count; i++)
                {
                    //Rendered at the dpi the TIFF page is tagged with: the page's size in points times dpi / 72
                    var pageSize = pdfDocument.Pages[i].Size;
                    // For example, a 612 by 792 point page at 200 dpi becomes 1700 by 2200 pixels.
                    var imgStream = pdfConverter.Convert(i, new Syncfusion.Drawing.SizeF(pageSize.Width * dpi / 72f, pageSize.Height * dpi / 72f), true, true, false);
                    // Pages that yield no stream are skipped, so the TIFF can have fewer pages
                    // than the PDF. The method throws only when no page renders at all.
                    if (imgStream != null)
                    {
                        // Streams are kept to the end because a GDI+ bitmap built from a stream
                        // needs that stream open for as long as the bitmap lives. The finally
                        // block disposes them after the bitmaps.
                        imageStreams.Add(imgStream);
                        var bmp = new Bitmap(imgStream);
                        bmp.SetResolution(dpi, dpi);
                        bitmaps.Add(bmp);
                    }
                }

                if (bitmaps.Count == 0)
                    throw new InvalidOperationException("Failed to convert any PDF pages to images.");

                return await TiffUtilities.CreateMultiPageTiffAsync(bitmaps.ToArray(), dpi);
            }
            finally
            {
                foreach (var bmp in bitmaps) bmp?.Dispose();
                foreach (var stream in imageStreams) stream?.Dispose();
            }
        }
        catch (Exception ex)
        {
            throw new InvalidOperationException("Error converting PDF to TIFF: " + ex.Message, ex);
        }
    }
}
