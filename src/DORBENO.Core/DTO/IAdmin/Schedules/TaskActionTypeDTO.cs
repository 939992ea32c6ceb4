/*
 * Mutable id, name and optional description of a task action type.
 */
namespace DORBENO.Core.DTO.IAdmin.Schedules;

public class TaskActionTypeDTO
{
    public int ActionId { get; set; }
    public string ActionName { get; set; }
    public string? Description { get; set; }
}
