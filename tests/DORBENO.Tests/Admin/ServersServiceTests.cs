/*
 * Builds server rows through the server service, then checks that a server's details gather what
 * the agent with that host name works on: its status, its schedules with their types and tasks,
 * and the events of the seeded process. Delete, update and details all address a server by host
 * name and answer NotFound once the row is gone.
 */
using DORBENO.Core.Enums;
using DORBENO.Core.Services.IAdmin;
using Microsoft.Extensions.DependencyInjection;
using static DORBENO.Tests.Admin.AdminSeed;

namespace DORBENO.Tests.Admin;

public class ServersServiceTests
{
    [Fact]
    public async Task ServersAreTheRowsTheAgentFindsByHostName()
    {
        using var db = new TestDatabase();
        using var sp = ServiceHost.Build(db);
        var servers = sp.GetRequiredService<IServersService>();

        await servers.CreateServerAsync(new("AGENT", 2, "agent.log", 10, 5));
        await servers.CreateServerAsync(new("OTHER", 1, "other.log", 1, 1));
        // The third value of the update comes back as Limit: 20, replacing the 10 set at create.
        Assert.Equal(20, (await servers.UpdateServerAsync("AGENT", new(3, "agent.log", 20, 5))).Data.Limit);
        // Servers are listed in host name order.
        Assert.Equal(new[] { "AGENT", "OTHER" }, (await servers.GetServersAsync()).Data.Select(s => s.HostName));

        // the agent's schedule and event, and the agent marking its own row at start (Worker.ExecuteAsync)
        Sql(db, ScheduleTypes + Process + "INSERT INTO ATScheduledItem (ServerHost, Name, WaitForCompletion) VALUES ('AGENT', 'Nightly', 0);"
            + "INSERT INTO ATScheduledTask (ScheduleId, TaskName, TaskTypeId, SortOrder) VALUES (1, 'Export', 2, 0)");
        Sql(db, "Update ATServer Set Status = @agentStatus Where HostName = @processAgent", ("@processAgent", "AGENT"), ("@agentStatus", "Running"));
        var agent = (await sp.CreateScope().ServiceProvider.GetRequiredService<IServersService>().GetServerDetailsAsync("AGENT")).Data;
        // The status is the one the agent wrote, the limit comes from the update, the single
        // schedule is the row inserted for AGENT, and Start is the event of the seeded process.
        Assert.Equal(("Running", (int?)20, "Nightly", "Start"), (agent.Status, agent.Limit, Assert.Single(agent.Schedules).Name, Assert.Single(agent.Events).EventName));
        // the schedule with its type and tasks, as the schedule's own details show them
        Assert.Equal(("OneTime", "Export", "SqlScript"), (agent.Schedules[0].ScheduleType, Assert.Single(agent.Schedules[0].Tasks).TaskName, agent.Schedules[0].Tasks[0].TaskType));

        Assert.True(await servers.DeleteServerAsync("OTHER"));
        Assert.Equal(ResponseCode.NotFound, (await servers.GetServerDetailsAsync("OTHER")).ResponseCode);
        // An update of a deleted host also gives NotFound.
        Assert.Equal(ResponseCode.NotFound, (await servers.UpdateServerAsync("OTHER", new(1, "x.log", 1, 1))).ResponseCode);
        Assert.False(await servers.DeleteServerAsync("OTHER"));
    }
}
