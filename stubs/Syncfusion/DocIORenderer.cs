// Stand-in for Syncfusion.DocIORenderer: a plain renderer that lays a Word document's paragraph text out on A4 pages
// with 1-inch margins (no fonts, styles, tables or images of the document's own).
using Syncfusion.DocIO.DLS;
using Syncfusion.Pdf;
using Syncfusion.Pdf.Graphics;

namespace Syncfusion.DocIORenderer;

public class DocIORenderer : IDisposable
{
    public PdfDocument ConvertToPDF(WordDocument document) =>
        StandIn.LayOutText(document.ParagraphTexts(), new PdfMargins { All = 72 }, 11);

    public void Dispose()
    {
    }
}
