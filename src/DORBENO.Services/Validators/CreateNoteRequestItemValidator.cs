/*
 * Requires a positive WorkItemId and a non-empty note of at most 1024 characters for each note
 * item.
 */
using FluentValidation;
using DORBENO.Core.Models.Request;

namespace DORBENO.Services.Validators
{
    public class CreateNoteRequestItemValidator : AbstractValidator<CreateNoteRequestItem>
    {
        public CreateNoteRequestItemValidator()
        {
        RuleFor(x => x.WorkItemId)
                .GreaterThan(0)
                .WithMessage("WorkItemId must be greater than 0");

            RuleFor(x => x.Note)
                .NotEmpty()
                .WithMessage("Note is required.")
                .MaximumLength(1024)
                .WithMessage("Note must not exceed 1024 characters.");
        }
    }
}
