/*
 * Checks a forward request against the database: the work item reference id must be positive and
 * match an existing reference row, and the dropdown action must be non-empty and equal the name of
 * an existing button.
 */
using FluentValidation;
using DORBENO.Core.Models.Request;
using DORBENO.DatabaseAccess.Interfaces;

namespace DORBENO.Services.Validators;

public class ForwardWorkItemRequestValidator : AbstractValidator<ForwardWorkItemRequest>
{
    public ForwardWorkItemRequestValidator(
        IButtonRepository buttonRepository,
        IWorkItemReferenceRepository workItemReferenceRepository)
    {
        // Each existence query waits on the repository task's Result, so validation runs
        // synchronously.
        RuleFor(x => x.WorkItemReferenceId)
            .GreaterThan(0)
            .WithMessage("WorkItemReferenceId must be greater than 0.")
            .Must(workItemReferenceId => workItemReferenceRepository.AnyAsync(wiReference => wiReference.WorkItemReferenceId == workItemReferenceId).Result)
            .WithMessage("WorkItemReferenceId does not exist in the work item reference table.");

        RuleFor(x => x.ActionFromDropDown)
            .NotEmpty()
            .WithMessage("ActionFromDropDown is required.")
            .Must((action) => buttonRepository.AnyAsync(button => button.ButtonName == action).Result)
            .WithMessage("ActionFromDropDown does not exist in the buttons table.");
    }
}
