// Stand-in for Syncfusion.PdfToImageConverter: renders a PDF page to a PNG image with PdfPig's Skia renderer,
// at 96 dpi as Syncfusion's converter does, or at the size asked for.
using SkiaSharp;
using Syncfusion.Drawing;
using UglyToad.PdfPig.Rendering.Skia;

namespace Syncfusion.PdfToImageConverter;

public class PdfToImageConverter
{
    private readonly byte[] _pdf;

    public PdfToImageConverter(Stream stream)
    {
        using var copy = new MemoryStream();
        stream.CopyTo(copy);
        _pdf = copy.ToArray();
    }

    /// <summary>Renders the page (from 0) to a PNG stream; a transparent background where keepTransparency, else white.</summary>
    public Stream Convert(int pageIndex, bool keepTransparency, bool isSkipAnnotations)
    {
        using var document = Open();
        using var bitmap = document.GetPageAsSKBitmap(pageIndex + 1, 96f / 72f, keepTransparency ? SKColors.Transparent : SKColors.White);
        return Png(bitmap);
    }

    /// <summary>Renders the page (from 0) to a PNG stream of the given size in pixels: the page's shape kept within it where
    /// keepAspectRatio, else stretched to it; the background as above.</summary>
    public Stream Convert(int pageIndex, SizeF customSize, bool keepAspectRatio, bool keepTransparency, bool isSkipAnnotations)
    {
        using var document = Open();
        var page = document.GetPage(pageIndex + 1);
        var scale = (float)Math.Min(customSize.Width / page.Width, customSize.Height / page.Height);
        using var bitmap = document.GetPageAsSKBitmap(pageIndex + 1, scale, keepTransparency ? SKColors.Transparent : SKColors.White);
        if (keepAspectRatio)
            return Png(bitmap);
        using var stretched = bitmap.Resize(new SKImageInfo((int)Math.Round(customSize.Width), (int)Math.Round(customSize.Height)), SKSamplingOptions.Default);
        return Png(stretched);
    }

    private UglyToad.PdfPig.PdfDocument Open()
    {
        var document = UglyToad.PdfPig.PdfDocument.Open(_pdf, SkiaRenderingParsingOptions.Instance);
        document.AddSkiaPageFactory();
        return document;
    }

    private static Stream Png(SKBitmap bitmap)
    {
        var png = new MemoryStream();
        bitmap.Encode(png, SKEncodedImageFormat.Png, 100);
        png.Position = 0;
        return png;
    }
}
