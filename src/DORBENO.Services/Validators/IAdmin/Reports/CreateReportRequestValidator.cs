/*
 * Validates a report creation request with FluentValidation. The name must be present, at most 50
 * characters, and not already found by the injected report repository's name lookup, which is
 * awaited synchronously inside the rule. The description is capped at 255 characters. The SQL text
 * goes through an ordered chain of checks.
 */
using FluentValidation;
using DORBENO.Core.DTO.IAdmin.Reports;
using DORBENO.Core.Helpers;
using DORBENO.DatabaseAccess.Interfaces.IAdmin;

namespace DORBENO.Services.Validators.IAdmin.Reports
{
    public class CreateReportRequestValidator : AbstractValidator<CreateReportRequestDTO>
    {
        /// <summary>
        /// Under CascadeMode.Stop the SQL checks run in order and halt at the first failure, so an
        /// empty value never reaches TrimStart or the helper calls. Leading whitespace is trimmed
        /// and case ignored, so "  select id from t" passes the SELECT test and moves on to the
        /// keyword and syntax helpers.
        /// </summary>
        public CreateReportRequestValidator(IReportRepository reportRepository)
        {
            // Name validation: Not-empty, max length 50, unique
            RuleFor(x => x.Name)
                .NotEmpty().WithMessage("Report name is required.")
                .MaximumLength(50).WithMessage("Report name must not exceed 50 characters.")
                .Must(name => reportRepository.GetByNameAsync(name).Result == null)
                .WithMessage("Report name must be unique.");

            // Description validation: Max length 255
            RuleFor(x => x.Description)
                .MaximumLength(255).WithMessage("Description must not exceed 255 characters.");

            // SqlCode validation: Not-empty, max length 1024, starts with SELECT, forbidden keywords and syntax check
            RuleFor(x => x.SqlCode)
                .Cascade(CascadeMode.Stop)
                .NotEmpty().WithMessage("SQL code is required.")
                .MaximumLength(1024).WithMessage("SQL code must not exceed 1024 characters.")
                .Must(sql => sql.TrimStart().StartsWith("SELECT", StringComparison.OrdinalIgnoreCase))
                .WithMessage("SQL code must start with a SELECT statement.")
                .Must(sql => !SqlValidatorHelper.ContainsForbiddenKeywords(sql))
                .WithMessage("SQL code contains forbidden statements (INSERT, UPDATE, DELETE, DROP, EXEC, etc.).")
                .Must(sql => SqlValidatorHelper.IsSafeSqlSyntax(sql))
                .WithMessage("SQL code appears to be malformed or unsafe.");
        }
    }
}
