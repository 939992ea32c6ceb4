// Stand-in for Syncfusion.Pdf.Interactive: the base of form fields.
namespace Syncfusion.Pdf.Interactive;

public abstract class PdfField
{
}
