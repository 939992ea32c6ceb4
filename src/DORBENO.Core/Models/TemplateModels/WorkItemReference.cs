namespace DORBENO.Core.Models.TemplateModels;

public class WorkItemReference
{
    public string WorkItemReferenceID { get; set; }
    public string ArrivalDate { get; set; }
    public string AssignedTo { get; set; }
    public string ExpirationTime { get; set; }
    public string Expired { get; set; }
    public string QueueId { get; set; }
    public string LastAction { get; set; }
    public string Status { get; set; }
}
