/*
 * Checks that the admin API's FluentValidation validators, resolved from a service host over a
 * seeded database, accept a valid request and refuse each bad one with its expected message. Each
 * test builds its own database and container. The validators look names, hosts, task types and
 * action types up in the rows that AgentRow and ScheduleTypes seed. One case sets the route
 * through the action context accessor so that the update validator can tell the schedule being
 * edited.
 */
using DORBENO.Core.DTO.IAdmin.Schedules;
using DORBENO.Core.DTO.IAdmin.Servers;
using FluentValidation;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Infrastructure;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.DependencyInjection;
using static DORBENO.Tests.Admin.AdminSeed;

namespace DORBENO.Tests.Admin;

public class AdminValidatorTests
{
    /// <summary>
    /// Only checks that the message appears among the errors. Other errors the same request raises
    /// do not fail the test.
    /// </summary>
    private static void Refused<T>(IServiceProvider sp, T request, string message) =>
        Assert.Contains(message, sp.GetRequiredService<IValidator<T>>().Validate(request).Errors.Select(e => e.ErrorMessage));

    private static TestDatabase Database()
    {
        var db = new TestDatabase();
        // Two schedules on AGENT give the unique-name checks something to collide with: Nightly is
        // inserted first and Weekly second.
        Sql(db, AgentRow + ScheduleTypes + "INSERT INTO ATScheduledItem (ServerHost, Name, WaitForCompletion) VALUES ('AGENT', 'Nightly', 0), ('AGENT', 'Weekly', 0)");
        return db;
    }

    [Fact]
    public void BadScheduleRequestsAreRefused()
    {
        using var db = Database();
        using var sp = ServiceHost.Build(db);
        // Starts from a request that passes, a recurring hourly schedule on AGENT, and applies one
        // change. Each refusal is therefore caused by that change alone.
        ScheduleUpdateRequestDTO Request(Action<ScheduleUpdateRequestDTO> change)
        {
            var request = new ScheduleUpdateRequestDTO { Name = "Hourly", ServerHost = "AGENT", ScheduleTypeId = 2, RecurrenceExpression = "0 * * * *", StatusId = 1 };
            change(request);
            return request;
        }
        // The update-request builder also feeds the create validator, so the same baseline serves
        // both validators.
        Assert.True(sp.GetRequiredService<IValidator<ScheduleCreateRequestDTO>>().Validate(Request(_ => { })).IsValid);

        // Each case breaks one rule. For example, ScheduleTypeId 1 is OneTime while the baseline
        // keeps its cron expression, and ELSEWHERE has no ATServer row.
        foreach (var (change, message) in new (Action<ScheduleUpdateRequestDTO>, string)[]
        {
            (r => r.Name = "Nightly", "Schedule name must be unique."),
            (r => r.ServerHost = "ELSEWHERE", "ServerHost must match a valid server instance."),
            (r => r.RecurrenceExpression = "every hour", "RecurrenceExpression must be parseable as a cron expression."),
            (r => r.ScheduleTypeId = 1, "RecurrenceExpression must be empty for OneTime schedules."),
            (r => r.StartTime = DateTime.UtcNow.AddDays(-1), "Start time must be current or future time."),
            (r => (r.StartTime, r.ExpireTime) = (DateTime.UtcNow.AddDays(2), DateTime.UtcNow.AddDays(1)), "Expire time must be after Start time."),
        })
            Refused<ScheduleCreateRequestDTO>(sp, Request(change), message);

        // an update keeps its own name (the schedule in the route) but may not take another's
        sp.GetRequiredService<IActionContextAccessor>().ActionContext = new ActionContext { RouteData = new RouteData(new RouteValueDictionary { ["scheduleId"] = "1" }) };
        // With scheduleId "1" in the route, the name Nightly counts as the edited schedule's own,
        // while Weekly still clashes.
        Assert.True(sp.GetRequiredService<IValidator<ScheduleUpdateRequestDTO>>().Validate(Request(r => r.Name = "Nightly")).IsValid);
        Refused(sp, Request(r => r.Name = "Weekly"), "Schedule name must be unique.");
        // Status ids 1 to 3 are seeded, so 0 matches none.
        Refused(sp, Request(r => r.StatusId = 0), "StatusId must be valid.");
    }

    [Fact]
    public void BadScheduleRoutesQueriesAndTasksAreRefused()
    {
        using var db = Database();
        using var sp = ServiceHost.Build(db);

        // A zero id in a route or query DTO is refused before any lookup.
        Refused(sp, new ScheduleRouteDTO { ScheduleId = 0 }, "Invalid scheduleId.");
        Refused(sp, new ScheduleTaskRouteDTO { ScheduleId = 1, TaskId = 0 }, "Invalid taskId.");
        Refused(sp, new ScheduleStatusUpdateQueryDTO { Enabled = true, StatusId = 0 }, "Invalid statusId.");

        // Task type 1 is FileExecute, 2 SqlScript and 3 Email, in ATTaskType insert order. Each
        // type needs its own field: a path, a SELECT or EXEC command, or email content.
        Assert.True(sp.GetRequiredService<IValidator<ScheduleTaskRequestDTO>>().Validate(new ScheduleTaskRequestDTO { TaskName = "Run", TaskTypeId = 1, ExecutablePath = "/bin/true", OnSuccessActionId = 1 }).IsValid);
        Refused(sp, new ScheduleTaskRequestDTO { TaskName = "Run", TaskTypeId = 7 }, "Invalid TaskTypeId. The specified task type does not exist in the database.");
        Refused(sp, new ScheduleTaskRequestDTO { TaskName = "Run", TaskTypeId = 1 }, "ExecutablePath is required for FileExecute tasks.");
        Refused(sp, new ScheduleTaskRequestDTO { TaskName = "Sql", TaskTypeId = 2, CommandText = "DELETE FROM ATUser" }, "SQL command must start with SELECT or EXEC.");
        Refused(sp, new ScheduleTaskRequestDTO { TaskName = "Mail", TaskTypeId = 3 }, "CommandText must contain email content or template.");
        // Only the two action types Continue and Stop exist, so id 9 matches neither.
        Refused(sp, new ScheduleTaskRequestDTO { TaskName = "Run", TaskTypeId = 1, ExecutablePath = "/bin/true", OnFailureActionId = 9 }, "Invalid OnFailureActionId. The specified action type does not exist.");
    }

    [Fact]
    public void BadServerRequestsAreRefused()
    {
        using var db = Database();
        using var sp = ServiceHost.Build(db);

        // NEW is not yet a server, so creating it passes, while AGENT is already seeded and
        // clashes.
        Assert.True(sp.GetRequiredService<IValidator<CreateServerRequestDTO>>().Validate(new CreateServerRequestDTO("NEW", 1, "new.log", 5, 5)).IsValid);
        Refused(sp, new CreateServerRequestDTO("AGENT", 1, "agent.log", 5, 5), "Server host name must be unique.");
        Refused(sp, new CreateServerRequestDTO("NEW", 0, "new.log", 5, 5), "Server log level must be greater than 0.");
        Refused(sp, new UpdateServerRequestDTO(1, "", 5, 5), "Server log file is required.");
    }
}
