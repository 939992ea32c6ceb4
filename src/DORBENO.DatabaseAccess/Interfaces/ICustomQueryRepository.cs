using System.Collections.Generic;
using System.Threading.Tasks;
using DORBENO.DatabaseAccess.FenvozoDataContext;
using Microsoft.Data.SqlClient;

namespace DORBENO.DatabaseAccess.Interfaces
{
    /// <summary>
    /// The three methods differ mainly in what an empty result gives. ExecuteScalarStringAsync
    /// throws, ExecuteScalarStringOrDefaultAsync returns null, and ExecuteQueryStringsAsync returns
    /// an empty list. Pick the one that matches how the caller must treat a missing row. Variable
    /// values go in as SqlParameter items, separate from the sqlQuery text.
    /// </summary>
    public interface ICustomQueryRepository
    {
        /// <summary>
        /// Executes a SQL query that returns a single string value in the first row/first column.
        /// Uses a bounded command timeout and throws if no row is returned.
        /// </summary>
        /// <param name="sqlQuery">The SQL statement to execute.</param>
        /// <param name="parameters">Optional SQL parameters to pass to the command.</param>
        /// <returns>The string value returned by the query.</returns>
        Task<string> ExecuteScalarStringAsync(string sqlQuery, params SqlParameter[] parameters);

        /// <summary>
        /// Executes a SQL query that returns a single string value in the first row/first column, or null
        /// if the query returns no rows. Uses a bounded command timeout.
        /// </summary>
        /// <param name="sqlQuery">The SQL statement to execute.</param>
        /// <param name="parameters">Optional SQL parameters to pass to the command.</param>
        /// <returns>
        /// The string value returned by the query, or <c>null</c> if no row was returned.
        /// </returns>
        Task<string> ExecuteScalarStringOrDefaultAsync(string sqlQuery, params SqlParameter[] parameters);

        /// <summary>
        /// Executes a SQL query that returns a single column of strings and returns all rows as a list.
        /// Uses a bounded command timeout. If no rows are returned, the result will be
        /// an empty list.
        /// </summary>
        /// <param name="sqlQuery">The SQL statement to execute.</param>
        /// <param name="parameters">Optional SQL parameters to pass to the command.</param>
        /// <returns>A <see cref="List{String}"/> containing the values of the first column for each row.</returns>
        Task<List<string>> ExecuteQueryStringsAsync(string sqlQuery, params SqlParameter[] parameters);
    }
}
