/*
 * String constants for XML field keys, so lookups into parsed XML sections share one spelling for
 * each key.
 */
namespace DORBENO.Importer.Abstractions.Constants;

public static class XmlFieldKeys
{
    public const string ProcessVersion = "PROCESS_VER";
    public const string ProcessName = "PROCESS_NAME";
    public const string WorkItemName = "WORKITEM_NAME";
    public const string DocCabinet = "DOC_CABINET";
    public const string AcademicYearId = "ACADEMIC_YEAR_ID";
}
