/*
 * Checks a schedule update request with FluentValidation. It takes the schedule id from the
 * current route and queries the schedule and server repositories synchronously inside the rules. A
 * name that differs from the stored one must not already exist, and the host must match a server
 * by name; lookup exceptions fail the rule instead of escaping. The schedule type selects the
 * recurrence rule, and the start and expiry times are checked against the clock and against each
 * other.
 */
using Cronos;
using FluentValidation;
using DORBENO.Core.DTO.IAdmin.Schedules;
using DORBENO.DatabaseAccess.Interfaces.IAdmin;
using Microsoft.AspNetCore.Mvc.Infrastructure;

namespace DORBENO.Services.Validators.IAdmin.Schedule
{
    public class UpdateScheduleRequestValidator : AbstractValidator<ScheduleUpdateRequestDTO>
    {
        public UpdateScheduleRequestValidator(
            IScheduleRepository scheduleRepository,
            IActionContextAccessor actionContextAccessor,
            IServerRepository serverRepository)
        {
            // unique name excluding this one
            RuleFor(x => x.Name)
                .NotEmpty().WithMessage("Schedule name is required.")
                .MaximumLength(255).WithMessage("Schedule name must not exceed 255 characters.")
                .Must(name =>
                {
                    try
                    {
                        // Reads the "scheduleId" route value as a string. A missing key yields
                        // null, which Convert.ToInt32 turns into 0, while a non-numeric value
                        // throws and lands in the catch.
                        var id = Convert.ToInt32((string)actionContextAccessor.ActionContext.RouteData.Values
                            .Where(o => o.Key == "scheduleId")
                            .Select(o => o.Value)
                            .FirstOrDefault());

                        var existing = scheduleRepository.GetByIdAsync(id)
                            .GetAwaiter()
                            .GetResult();

                        // A schedule that is not found has a null name, so the requested name
                        // counts as changed; renaming "Nightly" to "Weekly" passes only when no
                        // schedule named "Weekly" exists.
                        if (existing?.Name != name)
                        {
                            return !scheduleRepository.ExistsByNameAsync(name)
                                .GetAwaiter()
                                .GetResult();
                        }
                        // Keeping the stored name skips the lookup, so the schedule is not flagged
                        // as a duplicate of itself.
                        return true;
                    }
                    catch
                    {
                        // Any failure, such as a missing action context or an unconvertible id,
                        // reports the name as not unique.
                        return false;
                    }
                })
                .WithMessage("Schedule name must be unique.");

            // ServerHost must name an existing server
            RuleFor(x => x.ServerHost)
                .NotEmpty().WithMessage("ServerHost is required.")
                .MaximumLength(255).WithMessage("ServerHost must not exceed 255 characters.")
                .Must(name =>
                {
                    try
                    {
                        var server = serverRepository.GetByNameAsync(name)
                            .GetAwaiter()
                            .GetResult();
                        // A null result means no server is registered under that name.
                        return server != null;
                    }
                    catch
                    {
                        return false;
                    }
                })
                .WithMessage("ServerHost must match a valid server instance.");

            RuleFor(x => x.Description)
                .MaximumLength(255).WithMessage("Description must not exceed 255 characters.");

            // Zero is the lowest accepted priority.
            RuleFor(x => x.Priority)
                .GreaterThanOrEqualTo(0).WithMessage("Priority cannot be negative.");

            // StatusId
            RuleFor(x => x.StatusId)
                .GreaterThan(0).WithMessage("StatusId must be valid.");

            // ScheduleTypeId
            RuleFor(x => x.ScheduleTypeId)
                .GreaterThan(0).WithMessage("ScheduleTypeId must be a valid positive value.");

            // Conditional Logic: if OneTime (ScheduleTypeId == 1), RecurrenceExpression MUST be empty
            When(x => x.ScheduleTypeId == (int)Core.Enums.IAdmin.Schedule.OneTime, () =>
            {
                // Whitespace-only text counts as empty, so null, "" and spaces all pass.
                RuleFor(x => x.RecurrenceExpression)
                    .Must(expr => string.IsNullOrWhiteSpace(expr))
                    .WithMessage("RecurrenceExpression must be empty for OneTime schedules.");
            });

            // Conditional Logic: if not OneTime, RecurrenceExpression is required and must be parseable
            When(x => x.ScheduleTypeId != (int)Core.Enums.IAdmin.Schedule.OneTime, () =>
            {
                // A standard five-field expression such as "0 2 * * *" passes the parse check.
                RuleFor(x => x.RecurrenceExpression)
                    .NotEmpty().WithMessage("RecurrenceExpression is required for recurring schedules.")
                    .Must(expr => CronExpression.TryParse(expr, out _))
                    .WithMessage("RecurrenceExpression must be parseable as a cron expression.");
            });

            // Time validations
            RuleFor(x => x.StartTime)
                .Must(date => date == null || date >= DateTime.UtcNow)
                .WithMessage("Start time must be current or future time.");

            // This overload of Must sees the whole request, so the expiry is compared with its own
            // start. A null on either side passes, and equal times fail because the comparison is
            // strict.
            RuleFor(x => x.ExpireTime)
                .Must((dto, expire) => expire == null || (dto.StartTime == null || expire > dto.StartTime))
                .WithMessage("Expire time must be after Start time.");
        }
    }
}
