using DORBENO.Core.Enums;

namespace DORBENO.Server.Models;

public class InboxAssignment
{
    public int EventId { get; set; }
    public ATAssignmentType AtAssigmentType { get; set; }
    public string? AssigmentValue { get; set; }
}
