/*
 * Checks the guards on report SQL at three layers: the static helper's keyword and syntax checks,
 * the create and update validators with their exact error messages, and the service's own database
 * parse when a report is saved. The validator test needs a report named Users to exist already, so
 * its create call must come before the uniqueness check. The final update targets that same
 * report, addressed as id 1 in the fresh database.
 */
using DORBENO.Core.DTO.IAdmin.Reports;
using DORBENO.Core.Enums;
using DORBENO.Core.Helpers;
using DORBENO.Core.Services.IAdmin;
using FluentValidation;
using Microsoft.Extensions.DependencyInjection;

namespace DORBENO.Tests.Admin;

public class ReportSqlCheckTests
{
    /// <summary>
    /// The syntax check refuses each case: a second statement after a semicolon, a SELECT with no
    /// table, and a read of the sys catalog views.
    /// </summary>
    [Theory]
    [InlineData("SELECT * FROM ATUser; DROP TABLE ATUser")]
    [InlineData("SELECT 1")]
    [InlineData("SELECT name FROM sys.tables")]
    public void UnsafeReportSqlIsRefused(string sql) => Assert.False(SqlValidatorHelper.IsSafeSqlSyntax(sql));

    [Fact]
    public void DestructiveKeywordsAreFound()
    {
        Assert.True(SqlValidatorHelper.ContainsForbiddenKeywords("delete from ATUser"));
        // A forbidden word is found whether it follows a space, a newline or a tab, so putting a
        // statement on its own line does not hide it.
        Assert.True(SqlValidatorHelper.ContainsForbiddenKeywords("SELECT UserName FROM ATUser\ndelete\nfrom ATUser"));
        Assert.True(SqlValidatorHelper.ContainsForbiddenKeywords("SELECT UserName FROM ATUser\tEXEC\tsp_x"));
        Assert.False(SqlValidatorHelper.ContainsForbiddenKeywords("SELECT UserName FROM ATUser"));
        // The same plain query has no forbidden words and also passes the syntax check, so the
        // refusals above do not come from SELECT alone.
        Assert.True(SqlValidatorHelper.IsSafeSqlSyntax("SELECT UserName FROM ATUser"));
    }

    [Fact]
    public async Task BadReportRequestsAreRefused()
    {
        using var db = new TestDatabase();
        using var sp = ServiceHost.Build(db);
        var reports = sp.GetRequiredService<IReportsService>();
        // Stored before the checks so that the name Users is already taken when the uniqueness
        // rule runs.
        await reports.CreateReportAsync(new("Users", "", "SELECT UserName FROM ATUser", true));
        // Resolves the create validator on each call and returns only the error messages, with the
        // description empty and IsActive true. This lets Assert.Contains pick out one rule's
        // message among several.
        string[] Errors(string name, string sql) =>
            sp.GetRequiredService<IValidator<CreateReportRequestDTO>>().Validate(new CreateReportRequestDTO(name, "", sql, true)).Errors.Select(e => e.ErrorMessage).ToArray();

        Assert.Contains("Report name must be unique.", Errors("Users", "SELECT UserName FROM ATUser"));
        Assert.Contains("SQL code must start with a SELECT statement.", Errors("New", "WITH u AS (SELECT 1 x) SELECT x FROM u"));
        Assert.Contains("SQL code contains forbidden statements (INSERT, UPDATE, DELETE, DROP, EXEC, etc.).", Errors("New", "SELECT UserName FROM ATUser WHERE 1=1 OR EXEC sp_x"));
        Assert.Contains("SQL code appears to be malformed or unsafe.", Errors("New", "SELECT name FROM sys.objects"));
        Assert.Contains("SQL code must start with a SELECT statement.",
            sp.GetRequiredService<IValidator<UpdateReportRequestDTO>>().Validate(new UpdateReportRequestDTO("New", "", "UPDATE ATUser SET Type = 1")).Errors.Select(e => e.ErrorMessage));
        // A null SQL gives exactly one message, so no other SQL rule may also report when the code
        // is null.
        Assert.Equal(["SQL code is required."], Errors("New", null));
        Assert.Equal(["SQL code is required."],
            sp.GetRequiredService<IValidator<UpdateReportRequestDTO>>().Validate(new UpdateReportRequestDTO("New", "", null)).Errors.Select(e => e.ErrorMessage));

        // the database's own parse of the SQL, at create and update
        Assert.Equal(ResponseCode.BadRequest, (await reports.CreateReportAsync(new("Broken", "", "SELECT FROM WHERE", true))).ResponseCode);
        // An update of the report stored above, with a statement that stops after FROM, is also
        // refused by the database parse.
        Assert.Equal(ResponseCode.BadRequest, (await reports.UpdateReportAsync(1, new("Users", "", "SELECT UserName FROM"))).ResponseCode);
    }
}
