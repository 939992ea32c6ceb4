#region using
using FluentValidation;
using DORBENO.Core.Models.Request;
using DORBENO.DatabaseAccess.Interfaces;
using System.Linq;
#endregion

namespace DORBENO.Services.Validators
{
    /// <summary>
    ///     Represents a validator for the <see cref="UpdateDocumentContentRequest"/> object.
    /// </summary>
    public class UpdateDocumentContentRequestValidator : AbstractValidator<UpdateDocumentContentRequest>
    {
        /// <summary>
        /// 25 × 1024 × 1024 = 26,214,400 bytes. The error message divides this back to 25.
        /// </summary>
        private const int MaxFileSizeInBytes = 25 * 1024 * 1024; // 25 MB
                                                                 
        /// <summary>
        ///     Initializes a new instance of the <see cref="UpdateDocumentContentRequestValidator"/>class.
        /// </summary>
        /// <param name="processRepository">Repository providing methods for managing process definitions.</param>
        /// <param name="rightsRepository">Repository defining the rights software component uses to manage access to documents</param>
        /// <param name="documentRepository">Repository defining methods for interacting with the Atdocument database table.</param>
		/// <param name="workItemReferenceRepository">Repository defining methods for interacting with the ATWorkItemReference database table.</param>
		public UpdateDocumentContentRequestValidator(
			IProcessRepository processRepository,
            IRightsRepository rightsRepository, 
            IDocumentRepository documentRepository,
            IWorkItemReferenceRepository workItemReferenceRepository)
		{
			// Each id rule keeps the default cascade, so its existence query still runs for an id
			// of 0 or less, and both messages can appear.
			RuleFor (x => x.ProcessId)
				.GreaterThan(0)
				.WithMessage("ProcessId is required and must be greater than 0.")
                .Must(processId => processRepository.AnyAsync(process => process.ProcessId == processId).Result)
				.WithMessage("ProcessId must be among existing [dbo].[ATProcessDefinition].ProcessID records.");

            RuleFor (x => x.WorkItemReferenceId)
                .GreaterThan(0)
                .WithMessage("WorkItemReferenceId is required and must be greater than 0.")
                .Must(workItemReferenceId => workItemReferenceRepository.AnyAsync(workItemReference => workItemReference.WorkItemReferenceId == workItemReferenceId).Result)
                .WithMessage("WorkItemReferenceId must be among existing [dbo].[ATWorkItemReference].WorkItemReferenceId records.");

            RuleFor (x => x.DocumentId)
                .GreaterThan(0)
                .WithMessage("DocumentId is required and must be greater than 0.")
                .Must(documentId => documentRepository.AnyAsync(document => document.DocumentId == documentId).Result)
                .WithMessage("DocumentId must be among existing [dbo].[ATDocument].DocumentId records.");

            // Cascade(Stop) keeps Length from being read on a null file, which stops at NotNull
            // with that validator's default message. The limit is inclusive, so exactly 26,214,400
            // bytes passes.
            RuleFor(x => x.DocumentFile)
                .Cascade(CascadeMode.Stop)
                .NotNull()
                .NotEmpty()
                .WithMessage("Document file is required.")
                .Must(file => file.Length <= MaxFileSizeInBytes)
                .WithMessage($"Document file size must not exceed {MaxFileSizeInBytes / (1024 * 1024)} MB.");
		}
    }
}
