using DORBENO.Core.Helpers;

namespace DORBENO.Tests.Admin;

public class ReportSqlCheckTests
{
    [Theory]
    [InlineData("SELECT * FROM ATUser; DROP TABLE ATUser")]
    [InlineData("SELECT 1")]
    [InlineData("SELECT name FROM sys.tables")]
    public void UnsafeReportSqlIsRefused(string sql) => Assert.False(SqlValidatorHelper.IsSafeSqlSyntax(sql));

    [Fact]
    public void DestructiveKeywordsAreFound()
    {
        Assert.True(SqlValidatorHelper.ContainsForbiddenKeywords("delete from ATUser"));
        Assert.False(SqlValidatorHelper.ContainsForbiddenKeywords("SELECT UserName FROM ATUser"));
        Assert.True(SqlValidatorHelper.IsSafeSqlSyntax("SELECT UserName FROM ATUser"));
    }
}
