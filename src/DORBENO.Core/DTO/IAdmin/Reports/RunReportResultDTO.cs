/*
 * Immutable result of running a report: a list of column names plus rows, where each object array
 * holds the cell values of one row. Nothing here checks that a row's length matches Columns.Count.
 */
namespace DORBENO.Core.DTO.IAdmin.Reports;

public class RunReportResultDTO
{
    public RunReportResultDTO(int reportId, string reportName, DateTime executedAtUtc, List<string> columns, List<object[]> rows)
    {
        ReportId = reportId;
        Name = reportName;
        // The value is stored with whatever DateTime.Kind the caller passed, and no conversion
        // happens here.
        ExecutedAt = executedAtUtc;
        Columns = columns;
        Rows = rows;
    }
    
    public int ReportId { get; private set; }
    public string Name { get; private set; }
    public DateTime ExecutedAt { get; private set; }
    public List<string> Columns { get; private set; }
    public List<object[]> Rows { get; private set; }
}
