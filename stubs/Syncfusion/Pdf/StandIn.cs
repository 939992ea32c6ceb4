// Stand-in support shared by the Syncfusion PDF stand-in: the DejaVu font resolver PDFsharp needs on Linux, the
// unlicensed mark put on every page saved, and the plain text layout the HTML and Word stand-ins draw with.
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using Syncfusion.Drawing;
using Syncfusion.Pdf.Graphics;

namespace Syncfusion.Pdf;

internal static class StandIn
{
    internal const string UnlicensedNotice = "Created with an unlicensed Syncfusion stand-in";
    private const string MarkKey = "/SyncfusionStandInUnlicensed";

    static StandIn()
    {
        GlobalFontSettings.FontResolver ??= new DejaVuFontResolver();
    }

    /// <summary>Sets the font resolver once (through the static constructor).</summary>
    internal static void EnsureFonts()
    {
    }

    /// <summary>Marks each page not yet marked, as an unlicensed copy marks the documents it saves.</summary>
    internal static void MarkUnlicensed(PdfSharp.Pdf.PdfDocument document)
    {
        foreach (var page in document.Pages)
        {
            if (page.Elements.ContainsKey(MarkKey))
                continue;
            using (var gfx = XGraphics.FromPdfPage(page, XGraphicsPdfPageOptions.Append))
                gfx.DrawString(UnlicensedNotice, new XFont("DejaVu Sans", 7), XBrushes.Gray, new XPoint(4, 4), XStringFormats.TopLeft);
            page.Elements.SetBoolean(MarkKey, true);
        }
    }

    /// <summary>Lays paragraphs of plain text out on pages, wrapping at words and breaking pages.</summary>
    internal static PdfDocument LayOutText(IEnumerable<string> paragraphs, PdfMargins margins, float fontSize)
    {
        var document = new PdfDocument();
        document.PageSettings.Margins = margins;
        var font = new PlainFont("DejaVu Sans", fontSize);
        var brush = new PdfSolidBrush(Color.Black);
        var page = document.Pages.Add();
        var client = page.GetClientSize();
        var lineHeight = font.Height * 1.15f;
        float y = 0;
        foreach (var paragraph in paragraphs)
        {
            foreach (var line in paragraph.Replace('\t', ' ').Split('\n'))
            {
                foreach (var wrapped in Wrap(line, font, client.Width))
                {
                    if (y + lineHeight > client.Height)
                    {
                        page = document.Pages.Add();
                        y = 0;
                    }
                    page.Graphics.DrawString(wrapped, font, brush, new PointF(0, y));
                    y += lineHeight;
                }
            }
            y += lineHeight * 0.3f;
        }
        return document;
    }

    private static IEnumerable<string> Wrap(string line, PdfFont font, float width)
    {
        var current = string.Empty;
        foreach (var word in line.Split(' '))
        {
            var candidate = current.Length == 0 ? word : current + " " + word;
            if (current.Length > 0 && font.MeasureString(candidate).Width > width)
            {
                yield return current;
                current = word;
            }
            else
            {
                current = candidate;
            }
        }
        yield return current;
    }

    private sealed class PlainFont(string family, float size) : PdfFont(family, size);

    /// <summary>Resolves every family to the DejaVu fonts of fonts-dejavu-core; a family named by an existing font file's path loads that file.</summary>
    private sealed class DejaVuFontResolver : IFontResolver
    {
        private const string Folder = "/usr/share/fonts/truetype/dejavu";

        public FontResolverInfo ResolveTypeface(string familyName, bool bold, bool italic)
        {
            if (File.Exists(familyName))
                return new FontResolverInfo(familyName);
            var name = familyName.ToLowerInvariant();
            var face = name.Contains("cour") || name.Contains("mono") ? "DejaVuSansMono"
                : name.Contains("times") || (name.Contains("serif") && !name.Contains("sans")) ? "DejaVuSerif"
                : "DejaVuSans";
            var slant = face == "DejaVuSerif" ? "Italic" : "Oblique";
            var styled = face + (bold || italic ? "-" : "") + (bold ? "Bold" : "") + (italic ? slant : "");
            if (File.Exists(Path.Combine(Folder, styled + ".ttf")))
                return new FontResolverInfo(styled);
            return new FontResolverInfo(face, bold, italic);
        }

        public byte[] GetFont(string faceName) =>
            File.ReadAllBytes(File.Exists(faceName) ? faceName : Path.Combine(Folder, faceName + ".ttf"));
    }
}
