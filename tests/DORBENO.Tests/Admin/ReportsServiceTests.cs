/*
 * Drives the report service end to end against a fresh test database: it creates, lists, updates,
 * activates, reads back and deletes a report, then runs reports and compares the rows they return.
 * The run tests show that a report's SQL runs as stored. They also show that a report saved with
 * more than one statement fails at run time without changing data. Some rows are read straight
 * from ATReport with the shared Sql helper, so the stored columns are checked as well as the
 * service's answers.
 */
using DORBENO.Core.DTO.IAdmin.Reports;
using DORBENO.Core.Enums;
using DORBENO.Core.Services.IAdmin;
using FluentValidation;
using Microsoft.Extensions.DependencyInjection;
using static DORBENO.Tests.Admin.AdminSeed;

namespace DORBENO.Tests.Admin;

public class ReportsServiceTests
{
    [Fact]
    public async Task ReportIsCreatedListedUpdatedMadeActiveAndDeleted()
    {
        using var db = new TestDatabase();
        using var sp = ServiceHost.Build(db);
        var reports = sp.GetRequiredService<IReportsService>();

        // Created inactive, so the status call below has something to change.
        var id = (await reports.CreateReportAsync(new("Users", "all users", "SELECT UserName FROM ATUser", false))).Data.ReportId;
        Assert.Equal("Users", Assert.Single((await reports.GetReportsAsync()).Data).Name);
        // The new SQL spans a CR LF line break; the details read below show how it is stored.
        Assert.Equal(ResponseCode.OK, (await reports.UpdateReportAsync(id, new("Names", "display names", "SELECT DisplayName\r\nFROM ATUser"))).ResponseCode);
        Assert.True((await reports.UpdateStatusAsync(id)).Data.IsActive);
        var details = (await reports.GetReportDetailsAsync(id)).Data;
        // Trace: "SELECT DisplayName", CR LF, "FROM ATUser" comes back as "SELECT DisplayName FROM
        // ATUser", with the line break turned into one space. The name and active flag show the
        // update and the status call.
        Assert.Equal(("Names", "SELECT DisplayName FROM ATUser", true), (details.Name, details.SqlCode, details.IsActive));
        Assert.Equal(new object[] { "Names", "display names", true }, Assert.Single(Sql(db, "SELECT Name, Description, IsActive FROM ATReport")));

        Assert.True(await reports.DeleteReportAsync(id));
        Assert.Empty(Sql(db, "SELECT * FROM ATReport"));
        Assert.Equal(ResponseCode.NotFound, (await reports.GetReportDetailsAsync(id)).ResponseCode);
        // A second delete of the same id answers false instead of failing.
        Assert.False(await reports.DeleteReportAsync(id));
    }

    [Fact]
    public async Task ReportRunReturnsTheRowsOfItsCheckedSql()
    {
        using var db = new TestDatabase();
        // Rows go in as B then A, so the A-first result below comes from the report's ORDER BY and
        // not from insertion order.
        Sql(db, "INSERT INTO ATServer (HostName, LogFile) VALUES ('B', 'b.log'), ('A', 'a.log')");
        using var sp = ServiceHost.Build(db);
        var request = new CreateReportRequestDTO("Servers", "", "SELECT HostName, LogFile FROM ATServer ORDER BY HostName", true);
        Assert.True(sp.GetRequiredService<IValidator<CreateReportRequestDTO>>().Validate(request).IsValid);
        var reports = sp.GetRequiredService<IReportsService>();
        // An id with no stored report gives NotFound.
        Assert.Equal(ResponseCode.NotFound, (await reports.RunReportAsync(99)).ResponseCode);

        var run = (await reports.RunReportAsync((await reports.CreateReportAsync(request)).Data.ReportId)).Data;

        // Column names follow the SELECT list in order, and each row is an object array of its
        // values.
        Assert.Equal(new[] { "HostName", "LogFile" }, run.Columns);
        Assert.Equal(new object[][] { ["A", "a.log"], ["B", "b.log"] }, run.Rows);
    }

    [Fact]
    public async Task ReportRunRunsNoFurtherStatementsOfItsSql()
    {
        using var db = new TestDatabase();
        Sql(db, "INSERT INTO ATServer (HostName, LogFile) VALUES ('A', 'a.log')");
        using var sp = ServiceHost.Build(db);
        var reports = sp.GetRequiredService<IReportsService>();
        // Create accepts both reports: one has a second statement after a semicolon, the other an
        // UPDATE on the next line with no separator.
        var batch = (await reports.CreateReportAsync(new("Servers", "", "SELECT HostName FROM ATServer; UPDATE ATServer SET LogFile = 'b.log'", true))).Data.ReportId;
        var unseparated = (await reports.CreateReportAsync(new("Logs", "", "SELECT LogFile FROM ATServer\nUPDATE ATServer SET LogFile = 'c.log'", true))).Data.ReportId;

        // Running either report gives InternalServerError.
        Assert.Equal(ResponseCode.InternalServerError, (await reports.RunReportAsync(batch)).ResponseCode);
        Assert.Equal(ResponseCode.InternalServerError, (await reports.RunReportAsync(unseparated)).ResponseCode);
        // The single row still holds a.log, so neither UPDATE took effect.
        Assert.Equal("a.log", Assert.Single(Sql(db, "SELECT LogFile FROM ATServer"))[0]);
    }
}
