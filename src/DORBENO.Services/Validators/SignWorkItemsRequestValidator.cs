/*
 * Checks a signing request's shape without any database query: at least one work item id, all
 * positive, plus a non-empty signature file, password and issuer.
 */
using FluentValidation;
using DORBENO.Core.Models.Request;
using DORBENO.DatabaseAccess.Interfaces;

namespace DORBENO.Services.Validators;

public class SignWorkItemsRequestValidator : AbstractValidator<SignWorkitemListRequest>
{
    public SignWorkItemsRequestValidator(
        IDocumentRepository documentRepository
        )
    {
        // Stop cascade keeps the All check from running on a null or empty list, which NotEmpty
        // has already rejected.
        RuleFor(x => x.WorkItemIds)
            .Cascade(CascadeMode.Stop)
            .NotEmpty()
            .WithMessage("At least one work item ID is required.")
            .Must(ids => ids.All(id => id > 0))
            .WithMessage("All work item IDs must be greater than 0.");

        RuleFor(x => x.FileBytes)
            .NotNull()
            .NotEmpty()
            .WithMessage("Signature file is required.");

        RuleFor(x => x.Password)
            .NotEmpty()
            .WithMessage("Password is required.");
        
        RuleFor(x => x.issuer)
            .NotEmpty()
            .WithMessage("Issuer is required.");
    }
}
