namespace DORBENO.Core.Models.TemplateModels;

public class UserPropertyModel
{
    public string CreatorEmail { get; set; }
    public string SourceUserEmail { get; set; }
    public string LastActionUserEmail { get; set; }
}
