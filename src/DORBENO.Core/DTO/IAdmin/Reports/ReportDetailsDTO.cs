/*
 * Immutable view of a stored report, including its SQL text and active flag.
 */
namespace DORBENO.Core.DTO.IAdmin.Reports;

public class ReportDetailsDTO
{
    /// <summary>
    /// isActive defaults to false, so a caller that leaves it out describes an inactive report.
    /// </summary>
    public ReportDetailsDTO(int reportId, string name, string description, string sqlCode, bool isActive = false)
    {
        ReportId = reportId;
        Name = name;
        Description = description;
        SqlCode = sqlCode;
        IsActive = isActive;
    }

    public int ReportId { get; private set; }
    public string Name { get; private set; }
    public string Description { get; private set; }
    public string SqlCode { get; private set; }
    public bool IsActive { get; private set; }
}
