/*
 * Validates a route naming a task within a schedule, where both ids must be positive and each
 * failing id gives its own message.
 */
using FluentValidation;
using DORBENO.Core.DTO.IAdmin.Schedules;

namespace DORBENO.Services.Validators.IAdmin.Schedule;

public class ScheduleTaskRouteValidator : AbstractValidator<ScheduleTaskRouteDTO>
{
    public ScheduleTaskRouteValidator()
    {
        RuleFor(x => x.ScheduleId).GreaterThan(0).WithMessage("Invalid scheduleId.");
        RuleFor(x => x.TaskId).GreaterThan(0).WithMessage("Invalid taskId.");
    }
}
