namespace DORBENO.Core.Models.TemplateModels;

public class UserTemplateModel
{
    public string CreatorDisplayName { get; set; }
    public string SourceUserDisplayName { get; set; }
    public string LastActionUserDisplayName { get; set; }
}
