// Stand-in for Syncfusion.PdfToImageConverter: renders a PDF page to a PNG image with PdfPig's Skia renderer,
// at 96 dpi as Syncfusion's converter does.
using SkiaSharp;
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
        using var document = UglyToad.PdfPig.PdfDocument.Open(_pdf, SkiaRenderingParsingOptions.Instance);
        document.AddSkiaPageFactory();
        using var bitmap = document.GetPageAsSKBitmap(pageIndex + 1, 96f / 72f, keepTransparency ? SKColors.Transparent : SKColors.White);
        var png = new MemoryStream();
        bitmap.Encode(png, SKEncodedImageFormat.Png, 100);
        png.Position = 0;
        return png;
    }
}
