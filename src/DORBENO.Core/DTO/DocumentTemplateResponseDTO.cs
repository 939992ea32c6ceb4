/*
 * Immutable record describing one template in full, including its optional database connection,
 * database name and field list.
 */
using DORBENO.Core.Enums;

namespace DORBENO.Core.DTO;

public record DocumentTemplateResponseDTO(
    int TemplateId,
    string? TemplateName,
    ATTemplateType TemplateTypeId,
    string? TemplateTypeName,
    string? TemplateDescription,
    int? ConnectionId,
    string? DatabaseName,
    DocumentTemplateFieldListItemDTO[]? Fields
);
