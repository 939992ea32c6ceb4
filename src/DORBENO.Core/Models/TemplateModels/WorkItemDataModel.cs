namespace DORBENO.Core.Models.TemplateModels;

public class WorkItemDataModel
{
    public DateTime Created { get; set; }
    public string Creator { get; set; }
    public string LockedBy { get; set; }
    public int Priority { get; set; }
    public string WorkItemName { get; set; }
    public int ProcessId { get; set; }
}
