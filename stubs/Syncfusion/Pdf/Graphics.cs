// Stand-in for Syncfusion.Pdf.Graphics: page graphics, margins, fonts, brushes and images, drawn through PDFsharp's XGraphics;
// TIFF frames are decoded by ImageSharp and drawn as PNG.
using PdfSharp.Drawing;
using Syncfusion.Drawing;

namespace Syncfusion.Pdf.Graphics;

/// <summary>Draws on a page, in points from the top left of the page's client area.</summary>
public class PdfGraphics
{
    private readonly PdfPageBase _page;
    private readonly float _originX, _originY;
    private XGraphics _gfx;

    internal PdfGraphics(PdfPageBase page, float originX, float originY)
    {
        _page = page;
        _originX = originX;
        _originY = originY;
    }

    private XGraphics Gfx
    {
        get
        {
            if (_gfx == null)
            {
                _gfx = XGraphics.FromPdfPage(_page.Inner, XGraphicsPdfPageOptions.Append);
                _gfx.TranslateTransform(_originX, _originY);
            }
            return _gfx;
        }
    }

    public void DrawString(string s, PdfFont font, PdfBrush brush, PointF point) =>
        Gfx.DrawString(s, font.Inner, brush.Inner, new XPoint(point.X, point.Y), XStringFormats.TopLeft);

    public void DrawImage(PdfImage image, RectangleF rectangle) =>
        DrawImage(image.Current, rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height);

    internal void DrawImage(XImage image, float x, float y, float width, float height) =>
        Gfx.DrawImage(image, x, y, width, height);

    internal void Flush()
    {
        _gfx?.Dispose();
        _gfx = null;
    }
}

public class PdfMargins
{
    public float Left { get; set; }
    public float Top { get; set; }
    public float Right { get; set; }
    public float Bottom { get; set; }

    public float All
    {
        set => Left = Top = Right = Bottom = value;
    }
}

public enum PdfFontFamily
{
    Courier
}

public abstract class PdfFont
{
    internal readonly XFont Inner;
    private XGraphics _measure;

    internal PdfFont(string familyName, float size)
    {
        Pdf.StandIn.EnsureFonts();
        Inner = new XFont(familyName, size);
    }

    public float Height => (float)Inner.GetHeight();

    public SizeF MeasureString(string text)
    {
        _measure ??= XGraphics.CreateMeasureContext(new XSize(2000, 2000), XGraphicsUnit.Point, XPageDirection.Downwards);
        var size = _measure.MeasureString(text, Inner);
        return new SizeF((float)size.Width, (float)size.Height);
    }
}

/// <summary>One of the PDF standard fonts; here drawn with the matching DejaVu face (Courier: DejaVu Sans Mono).</summary>
public class PdfStandardFont(PdfFontFamily fontFamily, float size) : PdfFont(fontFamily.ToString(), size);

/// <summary>A TrueType font from a file; where the file is not on this machine, the DejaVu face its name suggests.</summary>
public class PdfTrueTypeFont(string fontFile, float size) : PdfFont(fontFile, size);

public abstract class PdfBrush
{
    internal XBrush Inner { get; init; }
}

public class PdfSolidBrush : PdfBrush
{
    public PdfSolidBrush(Color color) => Inner = new XSolidBrush(XColor.FromArgb(color.A, color.R, color.G, color.B));
}

public abstract class PdfImage
{
    internal abstract XImage Current { get; }

    /// <summary>Width in pixels.</summary>
    public int Width => Current.PixelWidth;

    /// <summary>Height in pixels.</summary>
    public int Height => Current.PixelHeight;

    /// <summary>Size in points, from the pixels and the image's resolution.</summary>
    public SizeF PhysicalDimension => new((float)Current.PointWidth, (float)Current.PointHeight);

    /// <summary>Loads an image: JPEG and PNG as they are where PDFsharp reads them, other kinds through ImageSharp.</summary>
    public static PdfImage FromStream(Stream stream)
    {
        var copy = new MemoryStream();
        stream.CopyTo(copy);
        copy.Position = 0;
        try
        {
            return new Bitmap(XImage.FromStream(copy));
        }
        catch (InvalidOperationException)
        {
            copy.Position = 0;
            using var image = SixLabors.ImageSharp.Image.Load(copy);
            return new Bitmap(ToXImage(image));
        }
    }

    /// <summary>An ImageSharp image as a PNG of 8-bit RGBA, which PDFsharp reads.</summary>
    internal static XImage ToXImage(SixLabors.ImageSharp.Image image)
    {
        var png = new MemoryStream();
        SixLabors.ImageSharp.ImageExtensions.SaveAsPng(image, png, new SixLabors.ImageSharp.Formats.Png.PngEncoder
        {
            ColorType = SixLabors.ImageSharp.Formats.Png.PngColorType.RgbWithAlpha,
            BitDepth = SixLabors.ImageSharp.Formats.Png.PngBitDepth.Bit8
        });
        png.Position = 0;
        return XImage.FromStream(png);
    }

    private sealed class Bitmap(XImage image) : PdfImage
    {
        internal override XImage Current => image;
    }
}

/// <summary>A TIFF image, one frame active at a time.</summary>
public class PdfTiffImage : PdfImage
{
    private readonly List<XImage> _frames = new();

    public PdfTiffImage(Stream stream)
    {
        using var image = SixLabors.ImageSharp.Image.Load(stream);
        for (var i = 0; i < image.Frames.Count; i++)
        {
            using var frame = image.Frames.CloneFrame(i);
            _frames.Add(ToXImage(frame));
        }
    }

    public int FrameCount => _frames.Count;

    public int ActiveFrame { get; set; }

    internal override XImage Current => _frames[ActiveFrame];
}
