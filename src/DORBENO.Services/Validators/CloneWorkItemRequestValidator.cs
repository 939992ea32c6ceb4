using FluentValidation;
using DORBENO.Core.Models.Request;
using DORBENO.DatabaseAccess.Interfaces;

namespace DORBENO.Services.Validators
{
    /// <summary>
    /// Represents a validator for the <see cref="CloneWorkItemRequest"/> class.
    /// </summary>
    public class CloneWorkItemRequestValidator : AbstractValidator<CloneWorkItemRequest>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CloneWorkItemRequestValidator"/> class.
        /// </summary>
        /// <param name="workItemReferenceRepository">The repository for work item references.</param>
        public CloneWorkItemRequestValidator(IWorkItemReferenceRepository workItemReferenceRepository)
        {
            // Validate WorkItemReferenceId
            RuleFor(x => x.WorkItemReferenceId).GreaterThan(0)
                .WithMessage("WorkItemReferenceId must be greater than 0.")
                .Must(workItemReferenceId => workItemReferenceRepository.AnyAsync(wiReference => wiReference.WorkItemReferenceId == workItemReferenceId).Result)
                .WithMessage("WorkItemReferenceId does not exist in the ATWorkItemReference table.");

            // Validate NewWorkItemName
            RuleFor(x => x.NewWorkItemName)
                .NotNull()
                .WithMessage("NewWorkItemName must not be null.")
                .NotEmpty()
                .WithMessage("NewWorkItemName must not be empty.")
                .MaximumLength(255)
                .WithMessage("NewWorkItemName must not exceed 255 characters.");

            // Validate CloneTrackingRecordMessage
            RuleFor(x => x.CloneTrackingRecordMessage)
                .NotNull()
                .WithMessage("CloneTrackingRecordMessage must not be null.")
                .NotEmpty()
                .WithMessage("CloneTrackingRecordMessage must not be empty.")
                .MaximumLength(255)
                .WithMessage("CloneTrackingRecordMessage must not exceed 255 characters.");
        }
    }
}
