/*
 * Requires a non-zero ProcessId that matches an existing process, querying the process repository
 * synchronously; the not-found message echoes the requested id.
 */
using FluentValidation;
using DORBENO.Core.Models.Request;
using DORBENO.DatabaseAccess.Interfaces;

namespace DORBENO.Services.Validators;

public class ListProcessAllowedTemplatesRequestValidator : AbstractValidator<ListProcessAllowedTemplatesRequest>
{
    public ListProcessAllowedTemplatesRequestValidator(IProcessRepository processRepository)
    {
        RuleFor(request => request.ProcessId)
           .NotEqual(0)
           .WithMessage("ProcessId must be greater than 0")
           .Must(processId => processRepository.AnyAsync(process => process.ProcessId == processId).Result)
           .WithMessage(process => $"Process with id {process.ProcessId} was not found");
    }
}
