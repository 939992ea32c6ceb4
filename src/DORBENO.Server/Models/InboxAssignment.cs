/*
 * Ties an event id to an assignment type and an optional assignment value.
 */
using DORBENO.Core.Enums;

namespace DORBENO.Server.Models;

public class InboxAssignment
{
    public int EventId { get; set; }
    public ATAssignmentType AssignmentType { get; set; }
    public string? AssignmentValue { get; set; }
}
