using FluentValidation;
using DORBENO.Core.Enums;
using DORBENO.DatabaseAccess.Interfaces;
using DORBENO.Core.Models.Request;

namespace DORBENO.Services.Validators
{
    /// <summary>
    /// Represents a validator for the <see cref="AddDocumentRequest"/> class.
    /// </summary>
    public class AddDocumentRequestValidator : AbstractValidator<AddDocumentRequest>
    {
        /// <summary>
        /// Maximum file size allowed for a document in bytes.
        /// </summary>
        private const int MaxFileSizeInBytes = 25 * 1024 * 1024; // 25 MB

        /// <summary>
        /// Initializes a new instance of the <see cref="AddDocumentRequestValidator"/> class.
        /// </summary>
        /// <param name="documentCabinetRepository">The repository for document cabinets.</param>
        /// <param name="workItemReferenceRepository">The repository for work item references.</param>
        /// <param name="processRepository">The repository for processes.</param>
        public AddDocumentRequestValidator(
            IDocumentCabinetRepository documentCabinetRepository,
            IWorkItemReferenceRepository workItemReferenceRepository,
            IProcessRepository processRepository)
        {
            // Validate ProcessId
            RuleFor(x => x.ProcessId)
                .GreaterThan(0)
                .WithMessage("Process ID must be greater than 0.")
                .Must(processId => processRepository.AnyAsync(p => p.ProcessId == processId).Result)
                .WithMessage("A process with the specified ID must exist in the repository.");

            // Validate DocumentName
            RuleFor(x => x.DocumentName)
                .NotNull()
                .NotEmpty()
                .WithMessage("Document name is required.")
                .MaximumLength(255)
                .WithMessage("Document name must not exceed 255 characters.")
                .Must(documentName => documentName == null || documentName.EndsWith(".pdf", StringComparison.OrdinalIgnoreCase))
                .WithMessage("Document name must be a PDF file (with a .pdf extension).");

            // Validate WorkItemId
            RuleFor(x => x.WorkItemId)
                .NotNull()
                .WithMessage("Work item reference ID is required.")
                .GreaterThan(0)
                .WithMessage("Work item reference ID is required and must be greater than 0.")
                .Must(workitemReferenceId => workItemReferenceRepository.AnyAsync(w => w.WorkItemReferenceId == workitemReferenceId).Result)
                .WithMessage("A workItemId should be existing in the database.");

            // Validate DocumentTemplateId
            RuleFor(x => x.DocumentTemplateId)
                .NotNull()
                .WithMessage("Document template ID is required.")
                .GreaterThan(0)
                .WithMessage("Document template ID is required and must be greater than 0.");

            // Validate DocumentTemplateName
            RuleFor(x => x.DocumentTemplateName)
                .NotNull()
                .NotEmpty()
                .WithMessage("Document template name is required.")
                .MaximumLength(255)
                .WithMessage("Document template name must not exceed 255 characters.");

            // Validate Document Template combination
            RuleFor(x => x)
                .Must(request => request.DocumentTemplateId > 0 && !string.IsNullOrEmpty(request.DocumentTemplateName) &&
                documentCabinetRepository.AnyAsync(dc => dc.CabinetId == request.DocumentTemplateId && dc.CabinetName == request.DocumentTemplateName).Result)
                .WithMessage("DocumentTemplateId and DocumentTemplateName must reference the same record in the database.");

            // Validate DocumentFile
            RuleFor(x => x.DocumentFile)
                .NotNull()
                .NotEmpty()
                .WithMessage("Document file is required.")
                .Must(file => file == null || file.Length <= MaxFileSizeInBytes)
                .WithMessage($"Document file size must not exceed {MaxFileSizeInBytes / (1024 * 1024)} MB.");
        }
    }
}
