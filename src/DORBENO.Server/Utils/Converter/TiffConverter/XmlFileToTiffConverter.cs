/*
 * Renders an XML file to a multi-page TIFF by printing it as text into a PDF, then rasterising
 * that PDF with PdfToTiffConverter at its default 200 dpi. The text layout has these steps: UTF-8
 * decoding, pretty-printing when the XML parses, 10-point Courier inside 40-point margins,
 * wrapping of over-wide lines, and a new page at the bottom margin. Errors are rethrown as
 * InvalidOperationException, so a failure in the TIFF step ends up wrapped twice and carries both
 * message prefixes.
 */
using Syncfusion.Drawing;
using Syncfusion.Pdf;
using Syncfusion.Pdf.Graphics;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace DORBENO.Server.Utils.Converter.TiffConverter;

internal class XmlFileToTiffConverter : IFileConverter
{
    private static readonly HashSet<string> Extensions = new(StringComparer.OrdinalIgnoreCase)
    {
        "xml"
    };

    public bool CanConvert(string sourceFileExtension, string targetFileExtension) =>
        Extensions.Contains(sourceFileExtension) &&
        string.Equals(targetFileExtension, "tiff", StringComparison.OrdinalIgnoreCase);

    public async Task<byte[]> ConvertAsync(byte[] inputFile)
    {
        try
        {
            var xmlContent = Encoding.UTF8.GetString(inputFile);
            if (string.IsNullOrWhiteSpace(xmlContent))
                throw new ArgumentException("XML content cannot be null or empty.");

            // Format XML for readability
            var formattedXml = FormatXml(xmlContent);

            // Create PDF with monospaced font
            using var pdfDocument = new PdfDocument();
            var page = pdfDocument.Pages.Add();
            var graphics = page.Graphics;
            var font = new PdfStandardFont(PdfFontFamily.Courier, 10);
            var brush = new PdfSolidBrush(Color.Black);
            const float margin = 40f;
            var maxWidth = page.GetClientSize().Width - 2 * margin;
            var y = margin;
            var lineHeight = font.Height + 2;

            // Removing empty entries makes CRLF a single break, but it also drops any blank lines
            // in the XML.
            var lines = formattedXml.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var line in lines)
            {
                // The check comes before drawing, so a line is placed only if it ends above the
                // bottom margin. Otherwise, drawing moves to a fresh page at the top margin.
                if (y + lineHeight > page.GetClientSize().Height - margin)
                {
                    page = pdfDocument.Pages.Add();
                    graphics = page.Graphics;
                    y = margin;
                }

                // Wrap long lines
                if (font.MeasureString(line).Width > maxWidth)
                {
                    var wrappedLines = WrapText(line, font, maxWidth);
                    foreach (var wrappedLine in wrappedLines)
                    {
                        // Wrapped pieces are checked one at a time, so one long line can continue
                        // on the next page.
                        if (y + lineHeight > page.GetClientSize().Height - margin)
                        {
                            page = pdfDocument.Pages.Add();
                            graphics = page.Graphics;
                            y = margin;
                        }
                        graphics.DrawString(wrappedLine, font, brush, new PointF(margin, y));
                        y += lineHeight;
                    }
                }
                else
                {
                    graphics.DrawString(line, font, brush, new PointF(margin, y));
                    y += lineHeight;
                }
            }

            using var pdfStream = new MemoryStream();
            pdfDocument.Save(pdfStream);
            pdfDocument.Close(true);

            // Convert PDF to TIFF using PdfToTiffConverter
            return await PdfToTiffConverter.ConvertAsync(pdfStream.ToArray());
        }
        catch (Exception ex)
        {
            throw new InvalidOperationException("Error converting XML to TIFF: " + ex.Message, ex);
        }
    }

    /// <summary>
    /// Text that is not well-formed XML is returned unchanged, so it is still printed rather than
    /// rejected.
    /// </summary>
    private static string FormatXml(string xmlContent)
    {
        try
        {
            var doc = XDocument.Parse(xmlContent);
            return doc.ToString(); // Pretty print
        }
        catch (XmlException)
        {
            return xmlContent; // Fallback to raw content
        }
    }

    /// <summary>
    /// Greedy wrap on single spaces: each word joins the current line while it fits; otherwise the
    /// line is emitted. Leading spaces become empty words that add nothing to an empty line, so a
    /// wrapped line loses its indentation.
    /// </summary>
    private static List<string> WrapText(string text, PdfFont font, float maxWidth)
    {
        var lines = new List<string>();
        var words = text.Split(' ');
        var currentLine = new StringBuilder();

        foreach (var word in words)
        {
            var testLine = currentLine.Length == 0 ? word : $"{currentLine} {word}";
            if (font.MeasureString(testLine).Width <= maxWidth)
            {
                currentLine.Append(currentLine.Length == 0 ? word : " " + word);
            }
            else
            {
                if (currentLine.Length > 0)
                {
                    lines.Add(currentLine.ToString());
                    currentLine.Clear();
                }

                // A word wider than a line is broken across lines: each takes as much of it as fits
                var rest = word;
                // An over-wide word is cut into pieces, each taking the longest prefix that fits.
                // If 10 characters fit, 25 characters give two full lines plus 5 that start the
                // next line. The inner loop cannot pass the end, because the whole rest is too
                // wide, and each piece holds at least one character.
                while (rest.Length > 1 && font.MeasureString(rest).Width > maxWidth)
                {
                    var fit = 1;
                    while (font.MeasureString(rest[..(fit + 1)]).Width <= maxWidth)
                    {
                        fit++;
                    }
                    lines.Add(rest[..fit]);
                    rest = rest[fit..];
                }
                currentLine.Append(rest);
            }
        }

        if (currentLine.Length > 0)
        {
            lines.Add(currentLine.ToString());
        }

        return lines;
    }
}
