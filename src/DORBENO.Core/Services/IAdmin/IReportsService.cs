/*
 * Lists, reads, runs, creates, updates and deletes admin reports, each addressed by an integer
 * report id. Every call except the delete returns its result in a CodeResponse wrapper.
 */
using DORBENO.Core.DTO.IAdmin.Reports;
using DORBENO.Core.Models;

namespace DORBENO.Core.Services.IAdmin;

public interface IReportsService
{
    Task<CodeResponse<List<ReportDetailsDTO>>> GetReportsAsync();
    Task<CodeResponse<ReportDetailsDTO>> GetReportDetailsAsync(int reportId);
    Task<CodeResponse<RunReportResultDTO>> RunReportAsync(int reportId);
    /// <summary>
    /// Takes only the report id, so the new status is chosen by the implementation, not passed in
    /// by the caller.
    /// </summary>
    Task<CodeResponse<MakeActiveReportResponseDTO>> UpdateStatusAsync(int reportId);
    Task<CodeResponse<ReportDetailsDTO>> UpdateReportAsync(int reportId, UpdateReportRequestDTO request);
    Task<CodeResponse<ReportDetailsDTO>> CreateReportAsync(CreateReportRequestDTO request);
    /// <summary>
    /// Returns a plain bool, so a caller gets no code or message explaining a failed delete.
    /// </summary>
    Task<bool> DeleteReportAsync(int reportId);
}
