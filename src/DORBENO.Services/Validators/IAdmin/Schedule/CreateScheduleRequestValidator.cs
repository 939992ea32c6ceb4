/*
 * Validates a request to create a schedule with FluentValidation before it is stored, and consults
 * two repositories. The schedule name must not already exist, and the server host must match a
 * known server. Both lookups block on the async repository calls inside synchronous rules. The
 * recurrence rules then switch on whether the schedule type is one-time.
 */
using Cronos;
using FluentValidation;
using DORBENO.Core.DTO.IAdmin.Schedules;
using DORBENO.DatabaseAccess.Interfaces.IAdmin;

namespace DORBENO.Services.Validators.IAdmin.Schedule;

public class CreateScheduleRequestValidator : AbstractValidator<ScheduleCreateRequestDTO>
{
    public CreateScheduleRequestValidator(IScheduleRepository scheduleRepository, IServerRepository serverRepository)
    {
        RuleFor(x => x.Name)
            .NotEmpty().WithMessage("Schedule name is required.")
            .MaximumLength(255).WithMessage("Schedule name must not exceed 255 characters.")
            .Must(name =>
            {
                // An exception from the lookup is caught and returned as a failure, so a
                // repository error is reported as a duplicate name.
                try
                {
                    // Synchronously check if the name exists
                    bool exists = scheduleRepository.ExistsByNameAsync(name).GetAwaiter().GetResult();
                    return !exists;
                }
                catch
                {
                    return false;
                }
            }).WithMessage("Schedule name must be unique.");

        RuleFor(x => x.ServerHost)
            .NotEmpty().WithMessage("ServerHost is required.")
            .MaximumLength(255).WithMessage("ServerHost must not exceed 255 characters.")
            .Must(name =>
            {
                try
                {
                    // The host string is looked up as a server name, and a null result or an
                    // exception fails the rule with the same message.
                    var server = serverRepository.GetByNameAsync(name).GetAwaiter().GetResult();
                    return server != null;
                }
                catch
                {
                    return false;
                }
            }).WithMessage("ServerHost must match a valid server instance.");

        RuleFor(x => x.Description)
            .MaximumLength(255).WithMessage("Description must not exceed 255 characters.");


        RuleFor(x => x.Priority)
            .GreaterThanOrEqualTo(0).WithMessage("Priority cannot be negative.");


        RuleFor(x => x.ScheduleTypeId)
            .GreaterThan(0).WithMessage("ScheduleTypeId must be a valid positive value.");

        // These two When blocks are complementary, so exactly one recurrence rule set applies to
        // any ScheduleTypeId; a one-time schedule passes with a null, empty or whitespace
        // expression.
        When(x => x.ScheduleTypeId == (int)Core.Enums.IAdmin.Schedule.OneTime, () =>
        {
            RuleFor(x => x.RecurrenceExpression)
                .Must(expr => string.IsNullOrWhiteSpace(expr))
                .WithMessage("RecurrenceExpression must be empty for OneTime schedules.");
        });

        When(x => x.ScheduleTypeId != (int)Core.Enums.IAdmin.Schedule.OneTime, () =>
        {
            RuleFor(x => x.RecurrenceExpression)
                .NotEmpty().WithMessage("RecurrenceExpression is required for recurring schedules.")
                .Must(expr => CronExpression.TryParse(expr, out _))
                .WithMessage("RecurrenceExpression must be parseable as a cron expression.");
        });

        // The start is compared with the clock at the moment validation runs, so a start even
        // slightly in the past fails, while a missing start passes.
        RuleFor(x => x.StartTime)
            .Must(date => !date.HasValue || date >= DateTime.UtcNow)
            .WithMessage("Start time must be current or future time.");

        // Expire must be strictly after start: with start 10:00, expire 10:00 fails and 10:01
        // passes. The check is skipped if either time is missing.
        RuleFor(x => x.ExpireTime)
            .Must((dto, expire) =>
                !expire.HasValue || !dto.StartTime.HasValue || expire > dto.StartTime)
            .WithMessage("Expire time must be after Start time.");


        RuleFor(x => x.WaitForCompletion)
            .NotNull().WithMessage("WaitForCompletion flag is required.");
    }
}
