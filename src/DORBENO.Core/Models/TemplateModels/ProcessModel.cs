namespace DORBENO.Core.Models.TemplateModels;

public class ProcessModel
{
    public string ProcessName { get; set; }
    public string ProcessVersion { get; set; }
}
