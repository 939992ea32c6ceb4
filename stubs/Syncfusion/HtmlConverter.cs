// Stand-in for Syncfusion.HtmlConverter (the Blink HTML-to-PDF converter): a plain renderer that drops the markup
// and lays the HTML's text out on A4 pages; no browser, no script, no styles.
using System.Net;
using System.Text.RegularExpressions;
using Syncfusion.Pdf;
using Syncfusion.Pdf.Graphics;

namespace Syncfusion.HtmlConverter;

public enum HtmlRenderingEngine
{
    Blink
}

public class BlinkConverterSettings
{
    public bool EnableJavaScript { get; set; }
    public bool EnableHyperLink { get; set; }
    public PdfMargins Margin { get; set; } = new();
}

public class HtmlToPdfConverter
{
    // A browser's default margin round the body (8 px), in points.
    private const float BodyMargin = 6;

    public HtmlToPdfConverter(HtmlRenderingEngine renderingEngine)
    {
    }

    public BlinkConverterSettings ConverterSettings { get; set; } = new();

    /// <summary>Converts HTML text to a PDF document (baseUrl is not used: nothing is fetched).</summary>
    public PdfDocument Convert(string html, string baseUrl)
    {
        var text = Regex.Replace(html, @"<(head|script|style)\b.*?</\1\s*>", "", RegexOptions.Singleline | RegexOptions.IgnoreCase);
        text = Regex.Replace(text, @"<br\s*/?>|</(p|div|h[1-6]|li|tr|table|ul|ol|pre|blockquote)\s*>", "\n", RegexOptions.IgnoreCase);
        text = Regex.Replace(text, @"</t[dh]\s*>", " ", RegexOptions.IgnoreCase);
        text = WebUtility.HtmlDecode(Regex.Replace(text, @"<[^>]*>", ""));
        var lines = text.Split('\n').Select(l => Regex.Replace(l, @"\s+", " ").Trim()).Where(l => l.Length > 0);
        var margin = ConverterSettings.Margin;
        var margins = new PdfMargins
        {
            Left = margin.Left + BodyMargin,
            Top = margin.Top + BodyMargin,
            Right = margin.Right + BodyMargin,
            Bottom = margin.Bottom + BodyMargin
        };
        return StandIn.LayOutText(lines, margins, 12);
    }
}
