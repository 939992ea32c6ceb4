/*
 * Immutable request to create a report. It carries the name, description, SQL text and starting
 * active flag, and all of these are fixed once the object is constructed.
 */
namespace DORBENO.Core.DTO.IAdmin.Reports;

public class CreateReportRequestDTO
{
    public CreateReportRequestDTO(string name, string description, string sqlCode, bool isActive)
    {
        Name = name;
        Description = description;
        SqlCode = sqlCode;
        IsActive = isActive;
    }

    public string Name { get; private set; }
    public string Description { get; private set; }
    public string SqlCode { get; private set; }
    public bool IsActive { get; private set; }
}
