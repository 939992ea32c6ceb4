/*
 * Runs the process agent's Worker inside a host built like the real one, on a database seeded from
 * process.sql, and checks how it moves work item references through a process. Instead of waiting
 * on the worker's timed loop, RunLoop calls its private per-request step by reflection, first for
 * new and then for forwarded work items, so each call is one fixed pass. State is read back with
 * SQL and flattened into space-separated strings. One assertion can then compare several columns
 * at once, such as event, queue and server request code.
 */
using System.Reflection;
using DORBENO.Core.Enums;
using DORBENO.Core.Models.Request;
using DORBENO.DatabaseAccess.Interfaces;
using DORBENO.Server;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Serilog;
using SqlServerStandIn;

namespace DORBENO.Tests.Agent;

/// <summary>The process agent as Program.cs builds it, on process P of process.sql.</summary>
public sealed class WorkerTests : IDisposable
{
    /// <summary>
    /// xUnit creates a new instance per test, so each test gets its own database and host. Field
    /// initializers run before the constructor body, so the database exists when the host is built.
    /// </summary>
    private readonly TestDatabase _db = new();
    private readonly IHost _host;

    public WorkerTests()
    {
        // The seed script runs inside Build, before any test starts the host.
        _host = AgentHost.Build(_db, Path.Combine("Agent", "process.sql"), new LoggerConfiguration().CreateLogger());
    }

    public void Dispose()
    {
        // Disposed in reverse order of creation: first the host, then the database.
        _host.Dispose();
        _db.Dispose();
    }

    // also where a poll fails (here the pending work items' table is gone): the agent polls on and stops as ever
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public async Task AgentStatusIsRunningWhileStartedAndStoppedAfter(bool pollFails)
    {
        // Dropping this table makes every later poll fail for the rest of the test.
        if (pollFails)
            Exec("DROP TABLE ATPendingWorkItemReference");
        await _host.StartAsync();
        // Reads the agent's own row every 100 ms and fails once 30 s pass without the status
        // Running.
        for (var wait = 0; Value("SELECT Status FROM ATServer WHERE HostName = 'localhost'") != "Running"; wait += 100)
        {
            Assert.True(wait < 30000, "the agent's status never turned Running");
            await Task.Delay(100);
        }
        await Task.Delay(1000); // its first poll
        await _host.StopAsync();

        // Stopping writes Stopped only to the localhost row; the otherhost row from the seed keeps
        // Running.
        Assert.Equal("Stopped", Value("SELECT Status FROM ATServer WHERE HostName = 'localhost'"));
        Assert.Equal("Running", Value("SELECT Status FROM ATServer WHERE HostName = 'otherhost'"));
    }

    [Fact]
    public async Task NewWorkItemRunsThroughTheLatestActiveVersionToStop()
    {
        Exec("INSERT INTO ATWorkItemReference (WorkItemId, EventID, ServerRequest, Expired, Status) VALUES (1, 1, 1, 0, 0)");

        await RunLoop(); // Start (v2) -> queue Check, waits there
        // Values joins the columns with spaces: event 11, queue 1 and server request 0 while the
        // item waits in its queue.
        Assert.Equal("11 1 0", Value("SELECT EventID, QueueId, ServerRequest FROM ATWorkItemReference"));
        await Forward("Send");
        await RunLoop(); // Check -> Approval
        await RunLoop(); // Approval: assigned to bob, waits there
        // At Approval the item sits in queue 2, assigned to the user that Forward acts as below.
        Assert.Equal("12 2 bob 0", Value("SELECT EventID, QueueId, AssignedTo, ServerRequest FROM ATWorkItemReference"));
        await Forward("Approve");
        await RunLoop(); // Approval -> Decide
        await RunLoop(); // Decide: Approve -> Stop
        await RunLoop(); // Stop

        // Stop leaves event 15 with server request 10, and the work item now belongs to process 2,
        // the latest active version.
        Assert.Equal("15 10", Value("SELECT EventID, ServerRequest FROM ATWorkItemReference"));
        Assert.Equal("2", Value("SELECT ProcessID FROM ATWorkItem"));
        Assert.Equal(["1 started", "1 at Check v2", "1 at Check v2", "1 done: bob:Approve"], Values("SELECT Message FROM ATTrackingRecord ORDER BY Id"));
    }

    [Fact]
    public async Task NewWorkItemOfAProcessWithNoActiveVersionRunsThroughItsOwnVersion()
    {
        // With every definition inactive, the work item stays on process 1 and reaches Stop at
        // event 2.
        Exec("UPDATE ATProcessDefinition SET Status = 0");
        Exec("INSERT INTO ATWorkItemReference (WorkItemId, EventID, ServerRequest, Expired, Status) VALUES (1, 1, 1, 0, 0)");

        await RunLoop(); // Start (v1) -> Stop

        Assert.Equal("2 10", Value("SELECT EventID, ServerRequest FROM ATWorkItemReference"));
        Assert.Equal("1", Value("SELECT ProcessID FROM ATWorkItem"));
    }

    [Fact]
    public async Task FailingEventWritesErrorAndMarksReference999()
    {
        Exec("INSERT INTO ATWorkItemReference (WorkItemId, EventID, ServerRequest, Expired, Status, LastAction) VALUES (1, 13, 9, 0, 0, 'bob:Maybe')");

        await RunLoop(); // Decide has no 'maybe' branch

        // The failing event sets server request 999 and writes one ATErrors row naming the work
        // item, reference, process group, process, work item name and event.
        Assert.Equal("999", Value("SELECT ServerRequest FROM ATWorkItemReference"));
        Assert.Equal("1 1 G P WI-1 Decide", Value("SELECT WorkItemId, WorkItemReferenceId, ProcessGroup, ProcessName, WorkItemName, Event FROM ATErrors"));
    }

    [Fact]
    public async Task TimerEventIsTrackedOnceWhileItHolds()
    {
        Exec("INSERT INTO ATWorkItemReference (WorkItemId, EventID, ServerRequest, Expired, Status) VALUES (1, 16, 9, 0, 0)");

        await RunLoop(); // arrives at Wait, held for an hour
        await RunLoop(); // still held

        // Both passes leave the reference at event 16 with PendEventId also 16, and only one
        // tracking record is written.
        Assert.Equal("16 16", Value("SELECT EventID, PendEventId FROM ATWorkItemReference"));
        Assert.Equal(["1 waits"], Values("SELECT Message FROM ATTrackingRecord"));
    }

    // one pass of the Worker's loop over new and forwarded work items, without its 5 s wait
    private async Task RunLoop()
    {
        // Resolves the single Worker registered as a hosted service and looks up its private step
        // by name. If that method is renamed, GetMethod returns null and the Invoke call throws.
        var worker = _host.Services.GetServices<IHostedService>().OfType<Worker>().Single();
        var step = typeof(Worker).GetMethod("ProcessWorkItemsAsync", BindingFlags.NonPublic | BindingFlags.Instance)!;
        // New items go first, so one pass can also move an item that was forwarded before it. Each
        // step's bool result is awaited and discarded.
        foreach (var request in new[] { ServerRequest.NewWorkItem, ServerRequest.ForwardExistingWorkItem })
            await (Task<bool>)step.Invoke(worker, [request])!;
    }

    // bob forwards the work item from its queue, as IWorkItemService.ForwardWorkItemAsync leaves the reference
    private async Task Forward(string action)
    {
        using var scope = _host.Services.CreateScope();
        // Calls the repository directly in a scope of its own, forwarding reference 1 with the
        // given action as the user the Approval step assigned.
        await scope.ServiceProvider.GetRequiredService<IWorkItemReferenceRepository>()
            .ForwardWorkItemAsync(new ForwardWorkItemRequest { WorkItemReferenceId = 1, ActionFromDropDown = action }, "bob");
    }

    private void Exec(string sql) => SqlScript.Run(_db.ConnectionString, sql);

    private string Value(string sql) => Values(sql).Single();

    private List<string> Values(string sql)
    {
        using var connection = new SqlConnection(_db.ConnectionString);
        connection.Open();
        using var reader = new SqlCommand(sql, connection).ExecuteReader();
        var values = new List<string>();
        while (reader.Read())
            values.Add(string.Join(" ", Enumerable.Range(0, reader.FieldCount).Select(i => reader[i])));
        return values;
    }
}
