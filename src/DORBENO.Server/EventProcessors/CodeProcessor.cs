/*
 * Runs an external program configured for a work item's current event and records the outcome on
 * the work item. It reads the program path and arguments from ATCode, starts the process with both
 * output streams captured, and waits for it to exit. It then writes the work item's next event and
 * server request to ATWorkItemReference: forward on exit code 0, error otherwise. A non-zero exit
 * is also logged with the captured output.
 */
using System.Data;
using System.Diagnostics;
using DORBENO.Core;
using DORBENO.Core.Enums;
using DORBENO.Core.Models.Processing;
using Microsoft.Data.SqlClient;

namespace DORBENO.Server.EventProcessors;

public class CodeProcessor : EventProcessor
{
    private Serilog.ILogger _logger;

    public CodeProcessor(Serilog.ILogger logger, Microsoft.Extensions.Configuration.IConfiguration configuration) : base(logger, configuration) => _logger = logger;

    public override async Task<bool> ProcessEventAsync(EventModel eventData, int processId)
    {
        await using SqlConnection sqlConnection = new SqlConnection(ConnectionString);
        {
            // Both keys come from eventData, CurrentProcessId and CurrentEventId. If no row
            // matches, indexing Rows[0] below throws, so no update is written and no program runs.
            string Sql = "SELECT TOP (1) codeName, codePath, codeArgs FROM ATCode With (NoWait) where processId = @processId AND EventId = @eventId";
            SqlDataAdapter da = new SqlDataAdapter(Sql, sqlConnection);
            da.SelectCommand.Parameters.AddWithValue("@processId", eventData.CurrentProcessId);
            da.SelectCommand.Parameters.AddWithValue("@eventId", eventData.CurrentEventId);

            DataSet ds = new DataSet();
            // Fill opens a closed connection itself and closes it again afterwards, which is why
            // the connection is checked and opened again before the update.
            da.Fill(ds);

            // Column 1 is codePath and column 2 is codeArgs, following the order of the SELECT
            // list.
            string codePath = ds.Tables[0].Rows[0][1].ToString();
            string codeArgs = ds.Tables[0].Rows[0][2].ToString() ?? "";

            // UseShellExecute must be false for standard output and error to be redirected, and
            // CreateNoWindow keeps a console program from opening a window.
            using var process = new Process()
            {
                StartInfo = new ProcessStartInfo()
                {
                    FileName = codePath,
                    Arguments = codeArgs,
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    CreateNoWindow = true
                }
            };

            process.Start();

            //Both pipes are read at once: a program that fills one while the other stays open must not wait on the agent
            var stdoutRead = process.StandardOutput.ReadToEndAsync();

            var stderrRead = process.StandardError.ReadToEndAsync();

            string stdout = await stdoutRead;

            string stderr = await stderrRead;

            // ExitCode is only available once the process has exited, so this wait must come
            // before it is read below.
            await process.WaitForExitAsync();

            // Example: exit code 0 gives ForwardExistingWorkItem, while 1 or -1 gives
            // ErrorWorkItem. In both cases the work item is moved to NextEventId.
            var serverRequest = process.ExitCode == 0 ? (int)ServerRequest.ForwardExistingWorkItem : (int)ServerRequest.ErrorWorkItem;

            Sql =
                "UPDATE ATWorkItemReference SET EventID = @nextEventId, ServerRequest = @serverRequest, ServerRequestParam = NULL, LastActionDate = @lastActionDate WHERE WorkItemID = @workItemId";

            var sqlAction = new SqlCommand(Sql, sqlConnection);
            // A null NextEventId is stored as SQL NULL, because a parameter whose value is a C#
            // null would be reported as not supplied.
            sqlAction.Parameters.AddWithValue("@nextEventId", (object)eventData.NextEventId ?? DBNull.Value);
            sqlAction.Parameters.AddWithValue("@serverRequest", serverRequest);
            // DateTime.Now records the server's local time, not UTC.
            sqlAction.Parameters.AddWithValue("@lastActionDate", DateTime.Now);
            sqlAction.Parameters.AddWithValue("@workItemId", eventData.WorkItemId);

            if (sqlConnection.State != ConnectionState.Open)
            {
                await sqlConnection.OpenAsync();
            }

            await sqlAction.ExecuteNonQueryAsync();

            // The update runs before this log entry, so the work item is already marked as errored
            // when the message is written.
            if (process.ExitCode != 0)
                _logger.Error("WorkItem {WorkItemId} did not return successful exit code for Code task. Exit code: {ExitCode}\nSTDOUT: {StdOut}\nSTDERR: {StdErr}",
                    eventData.WorkItemId, process.ExitCode, stdout, stderr);

            // True is returned for both exit outcomes. Success or failure is carried by the
            // ServerRequest value instead.
            return true;
        }
    }
}
