/*
 * Describes one folder field of a process, with its data type held as an integer.
 */
namespace DORBENO.Importer.Abstractions.DTO;

public class FolderFieldDto
{
    public int Id { get; set; }
    public int ProcessId { get; set; }
    public string FieldName { get; set; } = string.Empty;
    public int DataType { get; set; } 
}
