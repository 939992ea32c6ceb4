/*
 * Immutable list row for a template: cabinet identity, template type and name, and created and
 * modified times.
 */
using DORBENO.Core.Enums;

namespace DORBENO.Core.DTO;

public record DocumentTemplateListItemResponseDTO(
    int CabinetId, 
    string? CabinetName, 
    string? CabinetDescription, 
    ATTemplateType TemplateTypeId, 
    string? TemplateTypeName,
    DateTime CreatedDate,
    DateTime ModifiedDate
);
