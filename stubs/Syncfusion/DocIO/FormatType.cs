// Stand-in for Syncfusion.DocIO's FormatType: the formats the callers open and save (the stand-in reads and writes .docx).
namespace Syncfusion.DocIO;

public enum FormatType
{
    Automatic,
    Docx
}
