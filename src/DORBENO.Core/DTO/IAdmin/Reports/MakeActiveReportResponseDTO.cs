/*
 * Immutable pair of a report id and its active flag, fixed at construction.
 */
namespace DORBENO.Core.DTO.IAdmin.Reports;

public class MakeActiveReportResponseDTO
{
    public MakeActiveReportResponseDTO(int reportId, bool isActive)
    {
        ReportId = reportId;
        IsActive = isActive;
    }

    public int ReportId { get; private set; }
    public bool IsActive { get; private set; }
}
