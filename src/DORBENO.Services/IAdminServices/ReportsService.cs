/*
 * Serves the admin reports feature. Each method loads or changes stored report records through the
 * report repository and wraps the outcome in a CodeResponse that holds a ResponseCode, an optional
 * message and a payload. The listing and detail reads map each record to a ReportDetailsDTO and
 * flatten line breaks in its SQL to spaces. Create and update first ask the repository to validate
 * the SQL, and they stop with BadRequest before any write if it refuses. Running a report passes
 * its stored SQL to the repository and turns the returned columns and rows into a timestamped
 * result. Any exception during that run becomes InternalServerError carrying the exception
 * message.
 */
using DORBENO.Core.DTO.IAdmin.Reports;
using DORBENO.Core.Enums;
using DORBENO.Core.Helpers;
using DORBENO.Core.Models;
using DORBENO.Core.Services.IAdmin;
using DORBENO.DatabaseAccess.Interfaces.IAdmin;
using DORBENO.DatabaseAccess.FenvozoDataModels;
using Serilog;

namespace DORBENO.Services.IAdminServices
{
    public class ReportsService : IReportsService
    {
        private readonly IReportRepository _reportRepository;
        private readonly ILogger _logger;

        public ReportsService(IReportRepository reportRepository, ILogger logger)
        {
            _reportRepository = reportRepository;
            _logger = logger;
        }

        public async Task<CodeResponse<List<ReportDetailsDTO>>> GetReportsAsync()
        {
            _logger.Information($"Fetching all reports");

            var reports = await _reportRepository.ListAsync();

            // Each line ending in the SQL becomes one space and the outer whitespace is then
            // trimmed, so "SELECT a\r\nFROM t\n" becomes "SELECT a FROM t". A null SqlCode yields
            // an empty string rather than null.
            List<ReportDetailsDTO> response = reports
                .Select(r => new ReportDetailsDTO(
                    r.ReportId,
                    r.Name,
                    r.Description,
                    r.SqlCode?.ReplaceLineEndings(" ").Trim() ?? string.Empty,
                    r.IsActive
                )).ToList();

            return new CodeResponse<List<ReportDetailsDTO>>(ResponseCode.OK, null, response);
        }

        public async Task<CodeResponse<ReportDetailsDTO>> GetReportDetailsAsync(int reportId)
        {
            var report = await _reportRepository.GetByIdAsync(reportId);
            if (report == null)
            {
                _logger.Warning("Report with ID {ReportId} not found", reportId);
                return new CodeResponse<ReportDetailsDTO>(ResponseCode.NotFound, "Report not found", null);
            }

            // report cannot be null here because of the early return above. The cleaning is the
            // same as in the listing, so both views show identical SQL text.
            string cleanedSql = report?.SqlCode?.ReplaceLineEndings(" ").Trim() ?? string.Empty;

            var response = new ReportDetailsDTO(
               report.ReportId,
               report.Name,
               report.Description,
               cleanedSql,
               report.IsActive
            );

            return new CodeResponse<ReportDetailsDTO>(ResponseCode.OK, null, response);
        }

        public async Task<CodeResponse<RunReportResultDTO>> RunReportAsync(int reportId)
        {
            _logger.Information("Running report with ID {ReportId}", reportId);

            var report = await _reportRepository.GetByIdAsync(reportId);
            if (report == null)
            {
                return new CodeResponse<RunReportResultDTO>(ResponseCode.NotFound, "Report not found", null);
            }

            // Whitespace-only SQL returns NotFound, the same code as a missing report, so callers
            // must read the message to tell the two cases apart.
            if (string.IsNullOrWhiteSpace(report.SqlCode))
            {
                return new CodeResponse<RunReportResultDTO>(ResponseCode.NotFound, "SQL code is empty", null);
            }

            try
            {
                // The stored SQL is sent as stored, with its line endings kept, unlike the
                // flattened text the read methods return. The `?? string.Empty` never applies
                // because of the check above.
                var (columnsList, rowsList) = await _reportRepository.ExecuteReportQueryAsync(report.SqlCode ?? string.Empty);

                // executedAtUtc is taken after the query has returned, so it marks when the run
                // finished rather than when it started.
                var runReportResultDTO = new RunReportResultDTO(
                    reportId: report.ReportId,
                    reportName: report.Name,
                    executedAtUtc: DateTime.UtcNow,
                    columns: columnsList,
                    rows: rowsList
                );

                return new CodeResponse<RunReportResultDTO>(ResponseCode.OK, null, runReportResultDTO);
            }
            catch (Exception ex)
            {
                // Only query execution and result building sit inside the try. A repository
                // failure while loading the report escapes to the caller instead of becoming
                // InternalServerError.
                _logger.Error(ex, "Failed to run SQL for report {ReportId}", reportId);

                return new CodeResponse<RunReportResultDTO>(ResponseCode.InternalServerError, ex.Message, null);
            }
        }

        public async Task<CodeResponse<MakeActiveReportResponseDTO>> UpdateStatusAsync(int reportId)
        {
            _logger.Information("Marking report {ReportId} as active", reportId);

            var report = await _reportRepository.GetByIdAsync(reportId);
            if (report == null)
            {
                _logger.Warning("Report {ReportId} not found", reportId);
                return new CodeResponse<MakeActiveReportResponseDTO>(ResponseCode.NotFound, "Report not found", null);
            }

            // IsActive is only ever set to true here. A report that is already active is still
            // written back, and the response reports true.
            report.IsActive = true;

            await _reportRepository.UpdateAsync(report);

            var response = new MakeActiveReportResponseDTO(reportId, report.IsActive);

            return new CodeResponse<MakeActiveReportResponseDTO>(ResponseCode.OK, null, response);
        }
        public async Task<CodeResponse<ReportDetailsDTO>> CreateReportAsync(CreateReportRequestDTO request)
        {
            // Validation runs before any entity exists, so nothing is stored when the repository
            // rejects the SQL. Unlike update, creation has no not-found step.
            bool isValid = await _reportRepository.ValidateSqlAsync(request.SqlCode);
            if (!isValid)
            {
                return new CodeResponse<ReportDetailsDTO>(
                    ResponseCode.BadRequest,
                    "SQL code is invalid or cannot be parsed by the database.",
                    null
                );
            }

            var report = new Atreport
            {
                Name = request.Name,
                Description = request.Description,
                SqlCode = request.SqlCode,
                IsActive = request.IsActive
            };

            await _reportRepository.AddAsync(report);

            // ReportId is read from the same instance after AddAsync returns, so it carries
            // whatever key the repository set on that object.
            var response = new ReportDetailsDTO(
                reportId: report.ReportId,
                name: report.Name,
                description: report.Description ?? string.Empty,
                sqlCode: report.SqlCode ?? string.Empty,
                isActive: report.IsActive
            );

            return new CodeResponse<ReportDetailsDTO>(ResponseCode.OK, null, response);
        }

        public async Task<CodeResponse<ReportDetailsDTO>> UpdateReportAsync(int reportId, UpdateReportRequestDTO request)
        {
            var report = await _reportRepository.GetByIdAsync(reportId);
            if (report == null)
            {
                return new CodeResponse<ReportDetailsDTO>(ResponseCode.NotFound, "Report not found", null);
            }

            // Existence is checked first, so an unknown id returns NotFound even when the SQL is
            // also invalid.
            bool isValid = await _reportRepository.ValidateSqlAsync(request.SqlCode);
            if (!isValid)
            {
                return new CodeResponse<ReportDetailsDTO>(
                    ResponseCode.BadRequest,
                    "SQL code is invalid or cannot be parsed by the database.",
                    null
                );
            }

            // All four fields are overwritten from the request. A null Description in the request
            // therefore replaces the stored one.
            report.Name = request.Name;
            report.Description = request.Description;
            report.SqlCode = request.SqlCode;
            report.IsActive = request.IsActive;

            await _reportRepository.UpdateAsync(report);

            var response = new ReportDetailsDTO(
                reportId: report.ReportId,
                name: report.Name,
                description: report.Description,
                sqlCode: report.SqlCode ?? string.Empty,
                isActive: report.IsActive
            );

            return new CodeResponse<ReportDetailsDTO>(ResponseCode.OK, null, response);
        }

        /// <summary>
        /// This method returns a plain bool instead of a CodeResponse: false for an unknown id,
        /// true once DeleteAsync completes. Callers map the result to a response themselves.
        /// </summary>
        public async Task<bool> DeleteReportAsync(int reportId)
        {
            var report = await _reportRepository.GetByIdAsync(reportId);
            if (report == null)
            {
                return false;
            }

            await _reportRepository.DeleteAsync(report);

            return true;
        }

    }
}
