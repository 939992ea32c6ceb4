/*
 * Checks an update-report request before it reaches the service. The name is required and limited
 * to 50 characters, the description is limited to 255, and the SQL text is required and must pass
 * a chain of checks.
 */
using FluentValidation;
using DORBENO.Core.DTO.IAdmin.Reports;
using DORBENO.DatabaseAccess.Interfaces.IAdmin;

namespace DORBENO.Services.Validators.IAdmin.Reports
{
    public class UpdateReportRequestValidator : AbstractValidator<UpdateReportRequestDTO>
    {
        public UpdateReportRequestValidator(IReportRepository reportRepository)
        {
            RuleFor(x => x.Name)
                .NotEmpty().WithMessage("Report name is required.")
                .MaximumLength(50).WithMessage("Report name must not exceed 50 characters.");

            RuleFor(x => x.Description)
                .MaximumLength(255).WithMessage("Description must not exceed 255 characters.");

            // With CascadeMode.Stop the SQL rules run in order and stop at the first failure, so
            // only one SQL message is reported. The Must lambdas never see null or empty text. The
            // SELECT test ignores case and leading whitespace, so "  select id from t" passes that
            // step.
            RuleFor(x => x.SqlCode)
                .Cascade(CascadeMode.Stop)
                .NotEmpty().WithMessage("SQL code is required.")
                .MaximumLength(1024).WithMessage("SQL code must not exceed 1024 characters.")
                .Must(sql => sql.TrimStart().StartsWith("SELECT", StringComparison.OrdinalIgnoreCase))
                .WithMessage("SQL code must start with a SELECT statement.")
                .Must(sql => !Core.Helpers.SqlValidatorHelper.ContainsForbiddenKeywords(sql))
                .WithMessage("SQL code contains forbidden statements (INSERT, UPDATE, DELETE, DROP, EXEC, etc.).")
                .Must(sql => Core.Helpers.SqlValidatorHelper.IsSafeSqlSyntax(sql))
                .WithMessage("SQL code appears to be malformed or unsafe.");
        }
    }
}
