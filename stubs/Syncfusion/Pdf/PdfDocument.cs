// Stand-in for Syncfusion.Pdf's new-document model (PdfDocument, its page settings, pages and page collection),
// handing the PDF work to PDFsharp.
using Syncfusion.Drawing;
using Syncfusion.Pdf.Graphics;
using Syncfusion.Pdf.Parsing;

namespace Syncfusion.Pdf;

public class PdfDocument : IDisposable
{
    internal readonly PdfSharp.Pdf.PdfDocument Inner;

    public PdfDocument()
    {
        StandIn.EnsureFonts();
        Inner = new PdfSharp.Pdf.PdfDocument();
        Pages = new PdfPageCollection(this);
    }

    /// <summary>Settings for the pages added from now on (Syncfusion's default: A4, 40 pt margins).</summary>
    public PdfPageSettings PageSettings { get; } = new();

    public PdfPageCollection Pages { get; }

    /// <summary>Copies the pages startIndex..endIndex of a loaded document to the end of this one.</summary>
    public void ImportPageRange(PdfLoadedDocument ldDoc, int startIndex, int endIndex)
    {
        var source = ldDoc.ImportSource;
        for (var i = startIndex; i <= endIndex; i++)
            Inner.AddPage(source.Pages[i]);
    }

    public void Save(Stream stream)
    {
        Pages.FlushGraphics();
        StandIn.MarkUnlicensed(Inner);
        Inner.Save(stream, false);
    }

    public void Close(bool completely) => Dispose();

    public void Dispose() => Inner.Dispose();
}

public class PdfPageSettings
{
    public PdfMargins Margins { get; internal set; } = new() { All = 40 };
    public float Width { get; set; } = 595;
    public float Height { get; set; } = 842;
}

public class PdfPageCollection
{
    private readonly PdfDocument _document;
    private readonly List<PdfPage> _added = new();

    internal PdfPageCollection(PdfDocument document) => _document = document;

    public int Count => _document.Inner.PageCount;

    public PdfPage Add()
    {
        var settings = _document.PageSettings;
        var inner = _document.Inner.AddPage();
        inner.Width = PdfSharp.Drawing.XUnit.FromPoint(settings.Width);
        inner.Height = PdfSharp.Drawing.XUnit.FromPoint(settings.Height);
        var margins = settings.Margins;
        var page = new PdfPage(inner, new PdfMargins { Left = margins.Left, Top = margins.Top, Right = margins.Right, Bottom = margins.Bottom });
        _added.Add(page);
        return page;
    }

    internal void FlushGraphics() => _added.ForEach(p => p.FlushGraphics());
}

/// <summary>A page of a new or a loaded document; its graphics draw in points from the top left of its client area.</summary>
public abstract class PdfPageBase
{
    internal readonly PdfSharp.Pdf.PdfPage Inner;
    private readonly float _originX, _originY;
    private PdfGraphics _graphics;

    internal PdfPageBase(PdfSharp.Pdf.PdfPage inner, float originX, float originY)
    {
        Inner = inner;
        _originX = originX;
        _originY = originY;
    }

    public PdfGraphics Graphics => _graphics ??= new PdfGraphics(this, _originX, _originY);

    public SizeF Size => new((float)Inner.Width.Point, (float)Inner.Height.Point);

    internal void FlushGraphics()
    {
        _graphics?.Flush();
        _graphics = null;
    }
}

public class PdfPage : PdfPageBase
{
    private readonly PdfMargins _margins;

    internal PdfPage(PdfSharp.Pdf.PdfPage inner, PdfMargins margins) : base(inner, margins.Left, margins.Top) => _margins = margins;

    public SizeF GetClientSize() =>
        new(Size.Width - _margins.Left - _margins.Right, Size.Height - _margins.Top - _margins.Bottom);
}
