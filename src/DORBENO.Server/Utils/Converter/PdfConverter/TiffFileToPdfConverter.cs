/*
 * Renders every frame of a TIF or TIFF file onto its own PDF page of the default size. Each frame
 * is centred and shrunk only when it is larger than the page's client area. The frame to draw is
 * chosen by setting ActiveFrame before reading Width and Height, so those values and the DrawImage
 * call all refer to the current frame. Errors propagate without wrapping.
 */
using Syncfusion.Drawing;
using Syncfusion.Pdf;
using Syncfusion.Pdf.Graphics;

namespace DORBENO.Server.Utils.Converter.PdfConverter;

public class TiffFileToPdfConverter : IFileConverter
{
    private static readonly HashSet<string> Extensions = new(StringComparer.OrdinalIgnoreCase)
    {
        "tif",
        "tiff"
    };

    public bool CanConvert(string sourceFileExtension, string targetFileExtension) =>
      Extensions.Contains(sourceFileExtension) &&
      string.Equals(targetFileExtension, "pdf", StringComparison.OrdinalIgnoreCase);

    public async Task<byte[]> ConvertAsync(byte[] inputFile)
    {
        using var tiffStream = new MemoryStream(inputFile);
        using var document = new PdfDocument();

        PdfTiffImage pdfTiffImage = new(tiffStream);
        int totalframecount = pdfTiffImage.FrameCount;

        for (int i = 0; i < totalframecount; i++)
        {
            PdfPage page = document.Pages.Add();
            SizeF size = page.GetClientSize();
            pdfTiffImage.ActiveFrame = i;
            SizeF imageSize = new(pdfTiffImage.Width, pdfTiffImage.Height);
            SizeF scaledSize = GetScaledSize(imageSize, size);

            float x = (size.Width - scaledSize.Width) / 2;
            float y = (size.Height - scaledSize.Height) / 2;

            page.Graphics.DrawImage(pdfTiffImage, new RectangleF(x, y, scaledSize.Width, scaledSize.Height));
        }

        using var pdfStream = new MemoryStream();
        document.Save(pdfStream);
        document.Close(true);

        return await Task.FromResult(pdfStream.ToArray());
    }

    /// <summary>
    /// Uses the smaller of the two ratios so that both sides fit. For example, a 1000 by 700 frame
    /// in a 500 by 700 area scales by 0.5 to 500 by 350, which the caller then centres at x 0, y
    /// 175.
    /// </summary>
    private static SizeF GetScaledSize(SizeF originalSize, SizeF targetSize)
    {
        if (originalSize.Width <= targetSize.Width && originalSize.Height <= targetSize.Height)
            return originalSize;

        float scaleX = targetSize.Width / originalSize.Width;
        float scaleY = targetSize.Height / originalSize.Height;
        float scale = Math.Min(scaleX, scaleY);

        return new SizeF(originalSize.Width * scale, originalSize.Height * scale);
    }
}
