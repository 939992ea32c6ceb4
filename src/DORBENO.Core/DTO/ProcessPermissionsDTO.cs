using DORBENO.Core.Enums;

namespace DORBENO.Core.DTO;

/// <summary>
/// Processor Profile Record/Process Permissions Shared Class  
/// </summary>
public class ProcessPermissionsDTO
{
    /// <summary>
    /// Parameters share the property names, so each this. qualifier is required; without it every
    /// line would assign a parameter to itself and leave the properties null.
    /// </summary>
    public ProcessPermissionsDTO(int ProcessId, Guid GroupId,
        IReadOnlyCollection<ATRightAllowRight> AllowedProcessPermissions,
        IReadOnlyCollection<ProcessFieldPermissionsDTO> AllowedFolderFieldPermissions,
        IReadOnlyCollection<DocumentTemplateListItemDTO> Templates,
        IReadOnlyCollection<ProcessFieldPermissionsDTO> AllowedDocumentFieldPermissions)
    {
        this.ProcessId = ProcessId;
        this.GroupId = GroupId;
        // The collections are stored by reference; later changes by the caller show through here.
        this.AllowedProcessPermissions = AllowedProcessPermissions;
        this.AllowedFolderFieldPermissions = AllowedFolderFieldPermissions;
        this.Templates = Templates;
        this.AllowedDocumentFieldPermissions = AllowedDocumentFieldPermissions;
    }

    /// <summary>
    /// Process of which we're showing the permissions for.
    /// </summary>
    public int ProcessId { get; private set; }

    /// <summary>
    /// Group for which we're showing the permissions for.
    /// </summary>
    public Guid GroupId { get; private set; }

    /// <summary>
    /// A list with all process permissions that are allowed for the requested group.
    /// </summary>
    public IReadOnlyCollection<ATRightAllowRight> AllowedProcessPermissions { get; private set; }
    
    /// <summary>
    /// A list with all field permissions that are allowed for the requested group.
    /// </summary>
    public IReadOnlyCollection<ProcessFieldPermissionsDTO> AllowedFolderFieldPermissions { get; private set; }

    /// <summary>
    /// A list with all templates that are allowed for the requested group.
    /// </summary>
    public IReadOnlyCollection<DocumentTemplateListItemDTO> Templates { get; private set; }
    
    /// <summary>
    /// A list with all document field permissions that are allowed for the requested group.
    /// </summary>
    public IReadOnlyCollection<ProcessFieldPermissionsDTO> AllowedDocumentFieldPermissions { get; private set; }
}

public class DocumentTemplateListItemDTO
{
    /// <summary>
    /// TemplateId is a Guid, unlike the int template ids in ProcessAllowedTemplateListItem.
    /// </summary>
    public DocumentTemplateListItemDTO(Guid templateId, string? templateName, bool inLimit)
    {
        TemplateId = templateId;
        TemplateName = templateName;
        InLimit = inLimit;
    }

    public Guid TemplateId { get; private set; }
    public string? TemplateName { get; private set; }
    public bool InLimit { get; private set; }
}
