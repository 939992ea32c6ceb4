/*
 * Runs caller-supplied SQL on the EF Core context's own connection and returns the first column of
 * the result as text. The three public methods share ReadFirstColumnAsync and differ only in how
 * many rows they read and in what happens on an empty result: one row or an exception, one row or
 * null, or all rows.
 */
using DORBENO.DatabaseAccess.Interfaces;
using DORBENO.DatabaseAccess.FenvozoDataContext;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;

namespace DORBENO.DatabaseAccess.Repositories;

public class CustomQueryRepository : ICustomQueryRepository
{
    private const int CommandTimeoutSeconds = 30;
    private readonly GalveVik2015Context _context;

    public CustomQueryRepository(GalveVik2015Context context)
    {
        _context = context;
    }

    public async Task<string> ExecuteScalarStringAsync(string sqlQuery, params SqlParameter[] parameters)
    {
        // Reads at most one row even when the query returns more, so extra rows are ignored.
        var values = await ReadFirstColumnAsync(sqlQuery, parameters, 1);
        if (values.Count == 0)
        {
            throw new InvalidOperationException("The query returned no rows.");
        }

        return values[0];
    }

    public async Task<string> ExecuteScalarStringOrDefaultAsync(string sqlQuery, params SqlParameter[] parameters)
    {
        var values = await ReadFirstColumnAsync(sqlQuery, parameters, 1);
        // An empty result gives null here instead of throwing.
        return values.FirstOrDefault();
    }

    public async Task<List<string>> ExecuteQueryStringsAsync(string sqlQuery, params SqlParameter[] parameters)
    {
        return await ReadFirstColumnAsync(sqlQuery, parameters, int.MaxValue);
    }

    private async Task<List<string>> ReadFirstColumnAsync(string sqlQuery, SqlParameter[] parameters, int maxRows)
    {
        var values = new List<string>();

        await using var command = _context.Database.GetDbConnection().CreateCommand();
        command.CommandText = sqlQuery;
        command.CommandTimeout = CommandTimeoutSeconds;
        command.Parameters.AddRange(parameters);

        // The context opens its connection here, and the finally block closes it again even when
        // the reader fails.
        await _context.Database.OpenConnectionAsync();
        try
        {
            await using var reader = await command.ExecuteReaderAsync();
            while (values.Count < maxRows && await reader.ReadAsync())
            {
                // A database null becomes a null string, and any other value becomes text through
                // Convert.ToString; for example, 42 becomes "42".
                values.Add(reader.IsDBNull(0) ? null : Convert.ToString(reader.GetValue(0)));
            }
        }
        finally
        {
            // Clearing lets the same SqlParameter objects be passed to another command, because a
            // parameter can belong to only one collection.
            command.Parameters.Clear();
            await _context.Database.CloseConnectionAsync();
        }

        return values;
    }
}
