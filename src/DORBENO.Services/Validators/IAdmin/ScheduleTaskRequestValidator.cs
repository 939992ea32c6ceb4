/*
 * Validates a schedule task request with FluentValidation rules built once in the constructor.
 * General length and range checks apply to every field. Database lookups confirm that the task
 * type and any optional success or failure action type exist. Further rules are chosen by the task
 * type ID, and they add to the general rules for the same property rather than replacing them. A
 * SQL task's CommandText, for instance, must be non-empty, start with SELECT or EXEC, and stay
 * within 4000 characters.
 */
using System;
using FluentValidation;
using DORBENO.Core.DTO.IAdmin.Schedules;
using DORBENO.DatabaseAccess.Interfaces.IAdmin;

namespace DORBENO.Services.Validators.IAdmin
{
    public class ScheduleTaskRequestValidator : AbstractValidator<ScheduleTaskRequestDTO>
    {
        // Task type IDs
        private const int TaskType_FileExecute = 1;
        /// <summary>
        /// These IDs are fixed here and used only to pick the type-specific blocks at the end,
        /// apart from the repository lookup of the same ID.
        /// </summary>
        private const int TaskType_SqlScript = 2;
        private const int TaskType_Email = 3;

        public ScheduleTaskRequestValidator(IScheduleTaskRepository scheduleTaskRepository)
        {
            RuleFor(x => x.TaskName)
                .NotEmpty()
                .WithMessage("Task name is required.")
                .MaximumLength(255)
                .WithMessage("Task name must not exceed 255 characters.");

            RuleFor(x => x.TaskTypeId)
                .GreaterThan(0)
                .WithMessage("TaskTypeId must be a positive number.")
                .Must(id =>
                {
                    try
                    {
                        // Waits synchronously for the async lookup inside the synchronous
                        // predicate. A null result and any thrown exception, such as a connection
                        // failure, both produce the same "does not exist" message.
                        var taskType = scheduleTaskRepository.GetTaskTypeByIdAsync(id).GetAwaiter().GetResult();
                        return taskType != null;
                    }
                    catch
                    {
                        return false;
                    }
                })
                .WithMessage("Invalid TaskTypeId. The specified task type does not exist in the database.");

            RuleFor(x => x.CommandText)
                .MaximumLength(4000)
                .WithMessage("Command text must not exceed 4000 characters.");

            RuleFor(x => x.ExecutablePath)
                .MaximumLength(1024)
                .WithMessage("Executable path must not exceed 1024 characters.");

            // Zero is accepted, so the lowest valid sort order is 0.
            RuleFor(x => x.SortOrder)
                .GreaterThanOrEqualTo(0)
                .WithMessage("Sort order must be non-negative.");

            // The guard means a null OnSuccessActionId skips both checks, and .Value is read only
            // when a value is present.
            When(x => x.OnSuccessActionId.HasValue, () =>
            {
                RuleFor(x => x.OnSuccessActionId!.Value)
                    .GreaterThan(0)
                    .WithMessage("OnSuccessActionId must be a positive number.")
                    .Must(actionId =>
                    {
                        try
                        {
                            var actionType = scheduleTaskRepository.GetTaskActionTypeByIdAsync(actionId).GetAwaiter().GetResult();
                            return actionType != null;
                        }
                        catch
                        {
                            return false;
                        }
                    })
                    .WithMessage("Invalid OnSuccessActionId. The specified action type does not exist.");
            });

            // Mirrors the success-action rules and uses the same action type lookup, including
            // treating an exception as a missing type.
            When(x => x.OnFailureActionId.HasValue, () =>
            {
                RuleFor(x => x.OnFailureActionId!.Value)
                    .GreaterThan(0)
                    .WithMessage("OnFailureActionId must be a positive number.")
                    .Must(actionId =>
                    {
                        try
                        {
                            var actionType = scheduleTaskRepository.GetTaskActionTypeByIdAsync(actionId).GetAwaiter().GetResult();
                            return actionType != null;
                        }
                        catch
                        {
                            return false;
                        }
                    })
                    .WithMessage("Invalid OnFailureActionId. The specified action type does not exist.");
            });

            // Task-type-specific validations
            When(x => x.TaskTypeId == TaskType_SqlScript, () =>
            {
                RuleFor(x => x.CommandText)
                    .NotEmpty()
                    .WithMessage("CommandText is required for SQL tasks.")
                    .Must(cmd =>
                    {
                        // TrimStart drops leading whitespace, so "  exec dbo.Run" passes as EXEC.
                        // The test is a case-insensitive prefix match, and null or blank text
                        // fails.
                        var t = cmd?.TrimStart();
                        return !string.IsNullOrWhiteSpace(t) &&
                               (t.StartsWith("SELECT", StringComparison.OrdinalIgnoreCase) ||
                                t.StartsWith("EXEC", StringComparison.OrdinalIgnoreCase));
                    })
                    .WithMessage("SQL command must start with SELECT or EXEC.");
            });

            // A FileExecute task (ID 1) needs a path, and the 1024-character limit above still
            // applies.
            When(x => x.TaskTypeId == TaskType_FileExecute, () =>
            {
                RuleFor(x => x.ExecutablePath)
                    .NotEmpty()
                    .WithMessage("ExecutablePath is required for FileExecute tasks.");
            });

            When(x => x.TaskTypeId == TaskType_Email, () =>
            {
                // Email content is only required to be non-empty here, on top of the general
                // 4000-character limit.
                RuleFor(x => x.CommandText)
                    .NotEmpty()
                    .WithMessage("CommandText must contain email content or template.");
            });
        }
    }
}
