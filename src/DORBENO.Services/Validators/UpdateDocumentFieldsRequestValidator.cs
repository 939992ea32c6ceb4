using FluentValidation;
using DORBENO.Core.Helpers;
using DORBENO.Core.Models.Request;
using DORBENO.DatabaseAccess.Interfaces;
using System.Linq;

namespace DORBENO.Services.Validators
{
    /// <summary>
    /// Represents a validator for the <see cref="UpdateDocumentFieldListRequest"/> object.
    /// </summary>
    public class UpdateDocumentFieldsRequestValidator : AbstractValidator<UpdateDocumentFieldListRequest>
    {

        /// <summary>
        /// Initializes a new instance of the <see cref="UpdateDocumentFieldsRequestValidator"/> class.
        /// </summary>
        /// <param name="documentCabinetRepository">
        /// Repository defining methods for interacting with the DocumentCabinet database table.
        /// </param>
        /// <param name="documentRepository">
        ///  Repository defining methods for interacting with the Document database table.
        /// </param>
        public UpdateDocumentFieldsRequestValidator(IDocumentCabinetRepository documentCabinetRepository, IDocumentRepository documentRepository)
        {
            // The existence query still runs for an id of 0 or less, since the cascade is not
            // stopped.
            RuleFor(x => x.DocumentId)
                .GreaterThan(0)
                .WithMessage("Document ID is required and must be greater than 0.")
                .Must(documentId => documentRepository.AnyAsync(document => document.DocumentId == documentId).Result)
                .WithMessage("Document ID must be among existing [dbo].[ATDocument].DocumentId records.");
            // The message belongs to NotEmpty only; a null name also reports NotNull's default
            // message.
            RuleFor(x => x.DocumentTemplateName)
                .NotNull()
                .NotEmpty()
                .WithMessage("Document Template name is required and should not be empty.");

            // Name and id must belong to the same cabinet row. This check runs even when the name
            // rule above has failed.
            RuleFor(x => x)
                .Must(x => documentCabinetRepository.AnyAsync(cabinet => cabinet.CabinetName == x.DocumentTemplateName && cabinet.CabinetId == x.DocumentTemplateId).Result)
                .WithMessage(x => $"Document template with combination of Document Template Name '{x.DocumentTemplateName}' and Document Template ID '{x.DocumentTemplateId}' does not exist.");

            // An empty list fails NotEmpty. Otherwise each item is checked on its own, and its
            // failure message names the offending value and type.
            RuleFor(x => x.FieldsToUpdate)
                .NotEmpty()
                .WithMessage("At least one field is required.")
                .ForEach(field =>
                {
                    field.Must((fields, fieldItem) => fieldItem.FieldType.IsParsable(fieldItem.FieldValue))
                        .WithMessage((fields, fieldItem) => $"Field value '{fieldItem.FieldValue}' is not parsable to '{fieldItem.FieldType}' type.");
                });
        }
    }
}
