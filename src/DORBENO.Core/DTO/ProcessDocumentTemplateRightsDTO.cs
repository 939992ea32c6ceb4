using DORBENO.Core.Enums;

namespace DORBENO.Core.DTO;

public class ProcessDocumentTemplateRightsDTO
{
    /// <summary>
    /// Gets or sets the object ID of the process.
    /// </summary>
    public Guid ProcessObjectId { get; set; }

    /// <summary>
    /// Gets or sets the object id of the document template
    /// </summary>
    public Guid DocumentTemplateObjectId { get; set; }

    /// <summary>
    /// Gets or sets the allowed specification.
    /// </summary>
    public ATRightAllowRight AllowRight { get; set; }
}
