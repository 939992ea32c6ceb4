/*
 * Immutable positional record that holds the metadata and default value of one document template
 * field.
 */
namespace DORBENO.Core.DTO;

public record DocumentTemplateFieldListItemDTO(int Id, string Name, string Description, string DataType, int Size, string DefaultValue, bool Display);
