/*
 * Validates the query of a schedule status update, failing when StatusId is zero or negative, and
 * checks no other field.
 */
using FluentValidation;
using DORBENO.Core.DTO.IAdmin.Schedules;

namespace DORBENO.Services.Validators.IAdmin.Schedule;

public class ScheduleStatusUpdateQueryValidator : AbstractValidator<ScheduleStatusUpdateQueryDTO>
{
    public ScheduleStatusUpdateQueryValidator()
    {
        RuleFor(x => x.StatusId).GreaterThan(0).WithMessage("Invalid statusId.");
    }
}
