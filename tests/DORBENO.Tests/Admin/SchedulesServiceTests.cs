/*
 * Exercises the schedule and schedule task services on a database seeded with an agent row and the
 * schedule types. A recurring schedule's next run comes from its cron expression and the current
 * UTC time, so each test works out its expected value the same way with Cronos. A missing or
 * unparsable expression leaves the next run null without failing the create. Other tests take a
 * schedule and its tasks through update, status change, run and delete, checking both the service
 * answers and the stored rows.
 */
using Cronos;
using DORBENO.Core.DTO.IAdmin.Schedules;
using DORBENO.Core.Enums;
using DORBENO.Core.Services.IAdmin;
using Microsoft.Extensions.DependencyInjection;
using static DORBENO.Tests.Admin.AdminSeed;

namespace DORBENO.Tests.Admin;

public class SchedulesServiceTests
{
    /// <summary>
    /// A new request on each call, so a test can change fields without affecting other tests. Type
    /// 2 reads back as Recurring, status 1 as Idle, and the cron fires daily at 03:00.
    /// </summary>
    private static ScheduleUpdateRequestDTO Nightly() =>
        new() { Name = "Nightly", ServerHost = "AGENT", Enabled = true, ScheduleTypeId = 2, RecurrenceExpression = "0 3 * * *", StatusId = 1 };

    [Fact]
    public async Task RecurringScheduleIsListedWithItsNextRunFromCron()
    {
        using var db = new TestDatabase();
        Sql(db, AgentRow + ScheduleTypes);
        using var sp = ServiceHost.Build(db);
        var schedules = sp.GetRequiredService<ISchedulesService>();

        var created = (await schedules.CreateScheduleAsync(Nightly())).Data;

        var listed = Assert.Single((await schedules.GetSchedulesAsync()).Data);
        Assert.Equal((created.ScheduleId, "AGENT", "Recurring", "Idle"), (listed.ScheduleId, listed.ServerHost, listed.ScheduleType, listed.Status));
        // "0 3 * * *" fires daily at 03:00, so the expected value is the next 03:00 after the
        // current UTC time. Both the listed and the created schedule must equal it.
        var next = CronExpression.Parse("0 3 * * *").GetNextOccurrence(DateTime.UtcNow);
        Assert.Equal(next, listed.NextRun);
        Assert.Equal(next, created.NextRun);
        Assert.Equal(new object[] { "AGENT", "0 3 * * *" }, Assert.Single(Sql(db, "SELECT ServerHost, RecurrenceExpression FROM ATScheduledItem")));
    }

    [Theory]
    [InlineData(null)]
    [InlineData("every night")]
    public async Task RecurringScheduleWithoutAValidCronHasNoNextRun(string expression)
    {
        using var db = new TestDatabase();
        Sql(db, AgentRow + ScheduleTypes);
        using var sp = ServiceHost.Build(db);
        var schedules = sp.GetRequiredService<ISchedulesService>();
        // A valid schedule is stored first, so the list below shows that a bad expression leaves
        // another schedule's next run intact.
        await schedules.CreateScheduleAsync(Nightly());
        var broken = Nightly();
        (broken.Name, broken.RecurrenceExpression) = ("Broken", expression);

        var created = await schedules.CreateScheduleAsync(broken);

        // Create still answers OK for a null or unparsable expression, with NextRun null instead
        // of an error.
        Assert.Equal((ResponseCode.OK, null), (created.ResponseCode, created.Data.NextRun));
        Assert.Equal([("Broken", null), ("Nightly", CronExpression.Parse("0 3 * * *").GetNextOccurrence(DateTime.UtcNow))],
            (await schedules.GetSchedulesAsync()).Data.Select(s => (s.Name, s.NextRun)).OrderBy(s => s.Name));
    }

    [Fact]
    public async Task ScheduleIsUpdatedSwitchedRunAndDeleted()
    {
        using var db = new TestDatabase();
        Sql(db, AgentRow + ScheduleTypes);
        using var sp = ServiceHost.Build(db);
        var schedules = sp.GetRequiredService<ISchedulesService>();
        var id = (await schedules.CreateScheduleAsync(Nightly())).Data.ScheduleId;

        var change = Nightly();
        (change.Name, change.ScheduleTypeId, change.RecurrenceExpression, change.Priority) = ("Once", 1, null, 5);
        // Type 1 reads back as OneTime. With no recurrence expression the next run is null, and
        // priority 5 is kept as sent.
        var updated = (await schedules.UpdateScheduleAsync(id, change)).Data;
        Assert.Equal(("Once", "OneTime", 5), (updated.Name, updated.ScheduleType, updated.Priority));
        Assert.Null(updated.NextRun);
        // One call sets both Enabled to false and StatusId to 2, as the stored row shows.
        Assert.True(await schedules.UpdateStatusAsync(id, false, 2));
        Assert.Equal(new object[] { "Once", false, 2 }, Assert.Single(Sql(db, "SELECT Name, Enabled, StatusId FROM ATScheduledItem")));
        // Running stamps LastRun and moves StatusId to 3; the query finds the row only once
        // LastRun is set.
        Assert.True(await schedules.RunScheduleAsync(id));
        Assert.Equal(3, Assert.Single(Sql(db, "SELECT StatusId FROM ATScheduledItem WHERE LastRun IS NOT NULL"))[0]);

        Assert.Equal(new[] { "OneTime", "Recurring" }, (await schedules.ListScheduleTypesAsync()).Select(t => t.ScheduleTypeName));
        Assert.Equal("Recurring", (await schedules.GetScheduleTypeByIdAsync(2)).ScheduleTypeName);
        Assert.True(await schedules.DeleteScheduleAsync(id));
        Assert.Equal(ResponseCode.NotFound, (await schedules.GetScheduleDetailsAsync(id)).ResponseCode);
        // After the delete, a run of the same id answers false.
        Assert.False(await schedules.RunScheduleAsync(id));
    }

    [Fact]
    public async Task ScheduleTasksAreCreatedListedUpdatedRunAndDeleted()
    {
        using var db = new TestDatabase();
        Sql(db, AgentRow + ScheduleTypes);
        using var sp = ServiceHost.Build(db);
        var scheduleId = (await sp.GetRequiredService<ISchedulesService>().CreateScheduleAsync(Nightly())).Data.ScheduleId;
        var tasks = sp.GetRequiredService<IScheduleTasksService>();

        // Task type 2 reads back as SqlScript and action 1 as Continue, as the type lists checked
        // below confirm.
        var task = new ScheduleTaskRequestDTO { TaskName = "Count", TaskTypeId = 2, CommandText = "SELECT COUNT(*) FROM ATUser", OnSuccessActionId = 1 };
        var taskId = (await tasks.CreateTaskAsync(scheduleId, task)).Data.TaskId;
        task.OnFailureActionId = 9;
        // The same task with failure action 9, which matches no action type, is refused with
        // BadRequest. It is not stored, since only one task is listed later.
        Assert.Equal(ResponseCode.BadRequest, (await tasks.CreateTaskAsync(scheduleId, task)).ResponseCode);
        (task.TaskName, task.TaskTypeId, task.ExecutablePath, task.OnFailureActionId) = ("Export", 1, "/usr/bin/true", 2);
        var updated = (await tasks.UpdateTaskAsync(taskId, task)).Data;
        // Type 1 reads back as FileExecute. The update changes the stored task in place, so taskId
        // still refers to it.
        Assert.Equal(("Export", "FileExecute", (int?)2), (updated.TaskName, updated.TaskType, updated.OnFailureActionId));

        Assert.Equal("Export", Assert.Single((await tasks.GetTasksAsync(scheduleId)).Data).TaskName);
        Assert.Equal("Export", Assert.Single((await sp.GetRequiredService<ISchedulesService>().GetScheduleDetailsAsync(scheduleId)).Data.Tasks).TaskName);
        Assert.Equal(new object[] { "Export", 1, 2 }, Assert.Single(Sql(db, "SELECT TaskName, TaskTypeId, OnFailureActionId FROM ATScheduledTask")));
        Assert.True(await tasks.RunTaskAsync(taskId));
        Assert.Equal(new[] { "FileExecute", "SqlScript", "Email" }, (await tasks.GetTaskTypesAsync()).Select(x => x.TaskTypeName));
        Assert.Equal(new[] { "Continue", "Stop" }, (await tasks.GetTaskActionTypesAsync()).Select(x => x.ActionName));
        Assert.True(await tasks.DeleteTaskAsync(taskId));
        Assert.Empty((await tasks.GetTasksAsync(scheduleId)).Data);
        // A schedule with no tasks gives an empty list, while an unknown schedule id gives
        // NotFound.
        Assert.Equal(ResponseCode.NotFound, (await tasks.GetTasksAsync(99)).ResponseCode);
    }
}
