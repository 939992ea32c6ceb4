/*
 * Checks a rename request: ProcessId and DocumentId must each be positive and match an existing
 * process or document row, and the new name must be non-empty and at most 255 characters.
 */
using FluentValidation;
using DORBENO.Core.Models.Request;
using DORBENO.DatabaseAccess.Interfaces;

namespace DORBENO.Services.Validators;

public class RenameDocumentRequestValidator : AbstractValidator<RenameDocumentRequest>
{
    public RenameDocumentRequestValidator(
        IProcessRepository processRepository, 
        IRightsRepository rightsRepository, 
        IDocumentRepository documentRepository,
        IWorkItemReferenceRepository workItemReferenceRepository)
    {
        // With no cascade mode set, the existence query still runs after GreaterThan fails, so an
        // id of 0 with no matching row reports both messages.
        RuleFor(x => x.ProcessId)
            .GreaterThan(0)
            .WithMessage("ProcessId is required and must be greater than 0.")
            .Must((processId) => processRepository.AnyAsync(process => process.ProcessId == processId).Result)
            .WithMessage("ProcessId must be among existing [dbo].[ATProcessDefinition].ProcessID records.");

        RuleFor(x => x.DocumentId)
            .GreaterThan(0)
            .WithMessage("DocumentId is required and must be greater than 0.")
            .Must((documentId) => documentRepository.AnyAsync(document => document.DocumentId == documentId).Result)
            .WithMessage("DocumentId must be among existing [dbo].[ATDocument].DocumentId records.");

        // NotNull keeps the library's default message; the custom text applies to NotEmpty, which
        // also rejects whitespace-only names.
        RuleFor(x => x.NewName)
            .NotNull()
            .NotEmpty()
            .WithMessage("New document name is required.")
            .MaximumLength(255)
            .WithMessage("Document name must not exceed 255 characters."); 
    }
}
