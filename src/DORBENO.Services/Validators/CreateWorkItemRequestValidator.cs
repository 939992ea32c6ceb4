/*
 * Validates a work item creation request. The name is length-checked, and the process id must be
 * positive and match an existing process in the repository. Each folder field and each document
 * entry goes to its own child validator, which gets the field definition or document cabinet
 * repository passed in here.
 */
using FluentValidation;
using DORBENO.Core.Models.Request;
using DORBENO.DatabaseAccess.Interfaces;
using DORBENO.DatabaseAccess.FenvozoDataModels;

namespace DORBENO.Services.Validators
{
    public class CreateWorkItemRequestValidator : AbstractValidator<CreateWorkItemRequest>
    {
        public CreateWorkItemRequestValidator(IProcessRepository processRepository, IDocumentCabinetRepository documentCabinetRepository, IFieldDefinitionRepository fieldDefinitionRepository)
        {
            RuleFor(x => x.WorkItemName)
                .NotNull()
                .WithMessage("WorkItemName must not be null.")
                .NotEmpty()
                .WithMessage("WorkItemName must not be empty.")
                .MaximumLength(255)
                .WithMessage("WorkItemName must not exceed 255 characters.");

            RuleFor(x => x.ProcessId)
                .GreaterThan(0)
                .WithMessage("ProcessId is required")
                .Must(processId => processRepository.AnyAsync(p => p.ProcessId == processId).Result)
                .WithMessage("Process with the specified ID does not exist.");

            // Each folder field value is checked by one shared
            // CreateFolderFieldValueRequestValidator, so its Option lookups use the same field
            // definition repository.
            RuleForEach(x => x.FolderFields)
                .SetValidator(new CreateFolderFieldValueRequestValidator(fieldDefinitionRepository));

            RuleFor(x => x.Documents)
                .ForEach(document =>
                {
                    document.SetValidator(new CreateDocumentRequestValidator(documentCabinetRepository));
                });
        }
    }
}
