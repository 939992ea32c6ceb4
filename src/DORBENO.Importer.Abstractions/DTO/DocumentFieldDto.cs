/*
 * Describes one document field: its cabinet id, field name and data type as text.
 */
namespace DORBENO.Importer.Abstractions.DTO;

public class DocumentFieldDto
{
    public int CabinetId { get; set; }
    public string FieldName { get; set; } = string.Empty;
    public string FieldDataType { get; set; } = string.Empty;
}
