/*
 * Immutable template entry with an id, a name and an IsDefault flag. Nothing here limits how many
 * entries in a list are marked as default.
 */
namespace DORBENO.Core.DTO;

public class ProcessAllowedTemplateListItem
{
    public ProcessAllowedTemplateListItem(int templateId, string templateName, bool isDefault)
    {
        TemplateId = templateId;
        TemplateName = templateName;
        IsDefault = isDefault;
    }

    public int TemplateId { get; private set; }
    
    public string TemplateName { get; private set; }
    
    public bool IsDefault { get; private set; }
}
