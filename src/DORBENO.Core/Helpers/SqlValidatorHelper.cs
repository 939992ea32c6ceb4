using System.Text.RegularExpressions;

namespace DORBENO.Core.Helpers
{
    /// <summary>
    /// Helper class for validating SQL queries on a basic level.
    /// Not intended as a full SQL parser, but helps catch obvious security issues.
    /// </summary>
    public static class SqlValidatorHelper
    {
        /// <summary>
        /// Forbidden SQL keywords that indicate potentially destructive operations.
        /// </summary>
        private static readonly string[] ForbiddenKeywords = new[]
        {
            "INSERT", "UPDATE", "DELETE", "DROP", "ALTER", "TRUNCATE",
            "EXEC", "EXECUTE", "MERGE", "CREATE", "GRANT", "REVOKE", "xp_"
        };

        /// <summary>
        /// Checks if the given SQL contains any forbidden keywords.
        /// </summary>
        /// <param name="sql">SQL query to validate.</param>
        /// <returns>True if potentially dangerous keywords are found.</returns>
        public static bool ContainsForbiddenKeywords(string? sql)
        {
            if (string.IsNullOrWhiteSpace(sql))
                return false;

            // Check for obvious destructive keywords, as whole words whatever whitespace follows (xp_ as a name's prefix)
            return ForbiddenKeywords.Any(k => Regex.IsMatch(sql, @"\b" + k + (k.EndsWith('_') ? "" : @"\b"), RegexOptions.IgnoreCase));
        }

        /// <summary>
        /// Checks if the SQL is safe enough to execute as read-only.
        /// Prevents multiple statements and known system views.
        /// </summary>
        /// <param name="sql">SQL query to check.</param>
        /// <returns>True if SQL passes basic syntax checks.</returns>
        public static bool IsSafeSqlSyntax(string? sql)
        {
            if (string.IsNullOrWhiteSpace(sql))
                return false;

            // Disallow multiple statements
            if (sql.Contains(';'))
                return false;

            // Must contain a FROM clause
            if (!sql.Contains("FROM", StringComparison.OrdinalIgnoreCase))
                return false;
            
            // Disallow access to system objects
            if (sql.Contains("sys.", StringComparison.OrdinalIgnoreCase))
                return false;


            return true;
        }
    }
}
