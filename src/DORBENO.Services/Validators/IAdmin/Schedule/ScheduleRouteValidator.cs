/*
 * Validates route input that names a schedule, and a ScheduleId of zero or below fails.
 */
using FluentValidation;
using DORBENO.Core.DTO.IAdmin.Schedules;

namespace DORBENO.Services.Validators.IAdmin.Schedule;

public class ScheduleRouteValidator : AbstractValidator<ScheduleRouteDTO>
{
    public ScheduleRouteValidator()
    {
        RuleFor(x => x.ScheduleId).GreaterThan(0).WithMessage("Invalid scheduleId.");
    }
}
