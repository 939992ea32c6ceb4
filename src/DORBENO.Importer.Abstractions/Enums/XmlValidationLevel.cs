/*
 * Numbers the XML validation levels 1 to 3: root, process, workitem.
 */
namespace DORBENO.Importer.Abstractions.Enums;

public enum XmlValidationLevel
{
    root = 1,
    process = 2,
    workitem = 3
}
