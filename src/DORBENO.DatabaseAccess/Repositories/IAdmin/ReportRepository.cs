using DORBENO.Core.Helpers;
using DORBENO.DatabaseAccess.Interfaces.IAdmin;
using DORBENO.DatabaseAccess.FenvozoDataContext;
using DORBENO.DatabaseAccess.FenvozoDataModels;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;

namespace DORBENO.DatabaseAccess.Repositories.IAdmin
{
    /// <summary>
    /// Repository for managing reports per FENVOZO schema.
    /// </summary>
    public class ReportRepository : FENVOZORepository<Atreport>, IReportRepository
    {
        private readonly GalveVik2015Context _context;

        public ReportRepository(GalveVik2015Context context) : base(context)
        {
            _context = context;
        }

        /// <summary>
        /// Lists all reports, sorted by name.
        /// Returns: List of Atreport entities.
        /// </summary>
        public async Task<List<Atreport>> ListAsync()
        {
            return await _context.Atreports.OrderBy(r => r.Name).ToListAsync();
        }

        /// <summary>
        /// Gets a report by ID.
        /// Returns: Atreport entity or null if not found.
        /// </summary>
        public async Task<Atreport?> GetByIdAsync(int reportId)
        {
            return await _context.Atreports.FirstOrDefaultAsync(r => r.ReportId == reportId);
        }

        /// <summary>
        /// Gets a report by name.
        /// Returns: Atreport entity or null if not found.
        /// </summary>
        public async Task<Atreport?> GetByNameAsync(string name)
        {
            return await _context.Atreports.FirstOrDefaultAsync(r => r.Name == name);
        }

        /// <summary>
        /// Adds a new report.
        /// </summary>
        public async Task AddAsync(Atreport entity)
        {
            _context.Atreports.Add(entity);
            await _context.SaveChangesAsync();
        }

        /// <summary>
        /// Updates an existing report.
        /// </summary>
        public async Task UpdateAsync(Atreport entity)
        {
            _context.Atreports.Update(entity);
            await _context.SaveChangesAsync();
        }

        /// <summary>
        /// Deletes a report.
        /// </summary>
        public async Task DeleteAsync(Atreport entity)
        {
            _context.Atreports.Remove(entity);
            await _context.SaveChangesAsync();
        }

        /// <summary>
        /// Executes a single SELECT-only SQL query (no further statements, no destructive keywords) and returns columns and rows.
        /// Returns: (columns, rows) as lists of strings and object[].
        /// </summary>
        public async Task<(List<string> Headers, List<object[]> Rows)> ExecuteReportQueryAsync(string sql)
        {
            // The text must start with SELECT after leading whitespace. Any ';' rejects it, even
            // one inside a string literal or comment. So does any keyword the helper flags.
            if (!sql.TrimStart().StartsWith("SELECT", StringComparison.OrdinalIgnoreCase)
                || sql.Contains(';') || SqlValidatorHelper.ContainsForbiddenKeywords(sql))
                throw new InvalidOperationException("Only a single SELECT statement is allowed.");
            // the context's own connection: opened (and closed) through the context, never disposed here
            var connection = (Microsoft.Data.SqlClient.SqlConnection)_context.Database.GetDbConnection();
            // Opening through the context lets EF know the connection is open, so later EF calls
            // on this context reuse it. The finally block hands it back closed.
            await _context.Database.OpenConnectionAsync();
            try
            {
                using var command = new SqlCommand(sql, connection) { CommandType = System.Data.CommandType.Text };
                using var reader = await command.ExecuteReaderAsync();
                // Column names are read before any row, so a query returning no rows still yields
                // its headers.
                var columns = Enumerable.Range(0, reader.FieldCount).Select(reader.GetName).ToList();
                var rows = new List<object[]>();
                while (await reader.ReadAsync())
                {
                    // Each row gets its own array because GetValues fills the array it is given.
                    // SQL NULLs arrive as DBNull.Value, not null.
                    var row = new object[reader.FieldCount];
                    reader.GetValues(row);
                    rows.Add(row);
                }
                return (columns, rows);
            }
            finally
            {
                // Runs on success and on failure, so the context's connection is never left open
                // by this method.
                await _context.Database.CloseConnectionAsync();
            }
        }

        /// <summary>
        /// Validates the SQL using SET PARSEONLY. Returns true if valid.
        /// </summary>
        public async Task<bool> ValidateSqlAsync(string sql)
        {
            // Empty or whitespace text counts as invalid without a round trip to the server.
            if (string.IsNullOrWhiteSpace(sql))
            {
                return false;
            }

            try
            {
                var connectionString = _context.Database.GetConnectionString();
                if (string.IsNullOrEmpty(connectionString))
                {
                    throw new InvalidOperationException("Database connection string is not configured.");
                }
                // A separate connection built from the same string, so validation never touches
                // the context's own connection state.
                await using var connection = new SqlConnection(connectionString);
                await connection.OpenAsync();
                await using var command = connection.CreateCommand();
                // With PARSEONLY on, the server only parses the batch. Nothing is compiled or
                // executed, so unknown tables or columns still pass.
                command.CommandText = "SET PARSEONLY ON; " + sql + "; SET PARSEONLY OFF;";
                await command.ExecuteNonQueryAsync();
                return true;
            }
            catch (Exception ex)
            {
                // Every failure returns false, including a connection failure or a missing
                // connection string, not only a syntax error.
                Console.WriteLine("[ValidateSqlAsync] SQL validation failed: " + ex.Message);
                return false;
            }
        }
    }
}
