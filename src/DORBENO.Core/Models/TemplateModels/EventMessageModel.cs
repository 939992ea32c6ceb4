namespace DORBENO.Core.Models.TemplateModels;

public class EventMessageModel
{
    public string EventName { get; set; }
    public string Server { get; set; }
    public string EventType { get; set; }
}
