/*
 * Mutable task type entry; TaskTypeName starts as an empty string rather than null.
 */
namespace DORBENO.Core.DTO.IAdmin.Schedules;

public class TaskTypeDTO
{
    public int TaskTypeId { get; set; }
    public string? Description { get; set; }
    public string TaskTypeName { get; set; } = string.Empty;
}
