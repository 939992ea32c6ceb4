using FluentValidation;
using DORBENO.Core.Models.Request;
using DORBENO.DatabaseAccess.Interfaces;

namespace DORBENO.Services.Validators;

public class LogInCredentialsValidator : AbstractValidator<LogInCredentials>
{
    public LogInCredentialsValidator(
        IUserRepository userRepository)
    {
        RuleFor(x => x.UserName)
           .NotEmpty()
           .WithMessage("User name is required and should not be empty.")
           .Length(1, 255)
           .WithMessage("User name must be between 1 and 255 characters.")
           .Must(BeValidUserName)
           .WithMessage("User name contains invalid characters.");

        RuleFor(x => x.Password)
           .NotEmpty()
           .WithMessage("Password is required and should not be empty.")
           .Length(1, 1000)
           .WithMessage("Password must be between 1 and 1000 characters.")
           .Must(BeValidPassword)
           .WithMessage("Password contains invalid characters.");

        // Domain rules apply only when a domain is given, so a null or empty domain passes.
        When(x => !string.IsNullOrEmpty(x.Domain), () =>
        {
            RuleFor(x => x.Domain)
               .Length(0, 255)
               .WithMessage("Domain must not exceed 255 characters.")
               .Must(BeValidDomain!)
               .WithMessage("Domain contains invalid characters.");
        });
    }

    /// <summary>
    /// Rejects whitespace-only names, null characters, listed substrings matched case-insensitively
    /// and LDAP metacharacters; for example "o'brien" and "a--b" both fail.
    /// </summary>
    private static bool BeValidUserName(string userName)
    {
        if (string.IsNullOrWhiteSpace(userName))
            return false;

        // Check for null bytes
        if (userName.Contains('\0'))
            return false;

        // Check for dangerous patterns that could be used for injection attacks
        var dangerousPatterns = new[]
        {
            "<script", "javascript:", "vbscript:", "data:",
            "'", "\"", ";", "--", "/*", "*/", "xp_", "sp_"
        };

        // The listed patterns are all lowercase, so lowering the input lets "<SCRIPT" match
        // "<script".
        var lowerUserName = userName.ToLowerInvariant();
        if (dangerousPatterns.Any(pattern => lowerUserName.Contains(pattern)))
            return false;

        // Check for special characters common in LDAP injection
        var ldapSpecialChars = new[] { "(", ")", "*", "\\", "/", "&", "|", "!" };
        // These are symbols with no case, so the check runs on the original string.
        if (ldapSpecialChars.Any(pattern => userName.Contains(pattern)))
            return false;

        return true;
    }

    /// <summary>
    /// Passwords may contain quotes, semicolons and LDAP characters; only whitespace-only input,
    /// null characters and the three script prefixes are rejected.
    /// </summary>
    private static bool BeValidPassword(string password)
    {
        if (string.IsNullOrWhiteSpace(password))
            return false;

        // Check for null bytes that could cause issues
        if (password.Contains('\0'))
            return false;

        // Check for dangerous patterns that could be used for injection attacks
        var dangerousPatterns = new[]
        {
            "<script", "javascript:", "vbscript:"
        };

        var lowerPassword = password.ToLowerInvariant();
        if (dangerousPatterns.Any(pattern => lowerPassword.Contains(pattern)))
            return false;

        return true;
    }

    /// <summary>
    /// The final check admits only letters, digits, dots and hyphens, so "my-dom.local" passes and
    /// "my_dom" fails. char.IsLetterOrDigit also accepts non-ASCII letters.
    /// </summary>
    private static bool BeValidDomain(string domain)
    {
        if (string.IsNullOrEmpty(domain))
            return true; // Domain can be empty

        // Check for null bytes and dangerous characters
        if (domain.Contains('\0'))
            return false;

        // Check for special characters that could be used for LDAP injection
        var dangerousChars = new[] { "(", ")", "*", "\\", "/", "&", "|", "!", "<", ">", "=" };
        if (dangerousChars.Any(pattern => domain.Contains(pattern)))
            return false;

        // Allow alphanumeric characters, dots, and hyphens (valid for domain names)
        return domain.All(c => char.IsLetterOrDigit(c) || c == '.' || c == '-');
    }
}
