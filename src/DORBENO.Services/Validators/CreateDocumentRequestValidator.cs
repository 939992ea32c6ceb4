/*
 * Checks a CreateDocumentRequest before a document is created from a template. Simple rules cover
 * the document name, the template id and name, and the file. A whole-request rule then asks the
 * cabinet repository whether one cabinet has both the given id and name, blocking on the async
 * query through Result. Document fields of String type are capped at 255 characters, and every
 * field value must be parsable as its declared type.
 */
using FluentValidation;
using DORBENO.Core.Enums;
using DORBENO.Core.Helpers;
using DORBENO.Core.Models.Request;
using DORBENO.DatabaseAccess.Interfaces;

namespace DORBENO.Services.Validators
{
    /// <summary>
    /// Validator for <see cref="CreateDocumentRequest"/>
    /// </summary>
    public class CreateDocumentRequestValidator : AbstractValidator<CreateDocumentRequest>
    {
        public CreateDocumentRequestValidator(IDocumentCabinetRepository documentCabinetRepository)
        {
            RuleFor(x => x.DocumentName)
                .NotNull().WithMessage("DocumentName is required")
                .NotEmpty().WithMessage("DocumentName is required")
                .MaximumLength(255).WithMessage("DocumentName must not exceed 255 characters.");

            RuleFor(x => x.DocumentTemplateId)
                .GreaterThan(0).WithMessage("Document Template name is required and should be greater than 0.");

            RuleFor(x => x.DocumentTemplateName)
                .NotNull().WithMessage("Document Template name is required and should not be empty.")
                .NotEmpty().WithMessage("Document Template name is required and should not be empty.");

            // The file arrives as a string and must decode from Base64 to at least one byte.
            RuleFor(x => x.DocumentFile)
                .NotNull().WithMessage("DocumentFile is required")
                .Must(BeValidFile).WithMessage("Document file must represent a valid file");


            // Both values must match the same cabinet row, so a correct id paired with another
            // cabinet's name fails.
            RuleFor(x => x).Must(x => documentCabinetRepository.AnyAsync(cabinet => cabinet.CabinetName == x.DocumentTemplateName && cabinet.CabinetId == x.DocumentTemplateId).Result)
                .WithMessage(x => $"Document template with combination of Document Template Name '{x.DocumentTemplateName}' and Document Template ID '{x.DocumentTemplateId}' does not exist.");


            // Validate DocumentFields
            RuleForEach(x => x.DocumentFields)
                .Where(field => field.FieldType == ATDocumentFieldType.String)
                .ChildRules(field =>
                {
                    // Validate String property
                    field.RuleFor(f => f.FieldValue)
                        .MaximumLength(255)
                        .WithMessage("Field value must not exceed 255 characters for String type.");
                });

            RuleFor(x => x.DocumentFields)
               .ForEach(field =>
               {
                   // Runs for every field, String type included, so String values face both this
                   // check and the 255-character cap.
                   field.Must(fieldItem => TypeHelpers.IsParsable(fieldItem.FieldType, fieldItem.FieldValue))
                       .WithMessage((fields, fieldItem) => $"Field value '{fieldItem.FieldValue}' is not parsable to '{fieldItem.FieldType}' type.");
               });
        }

        /// <summary>
        /// Example: "AA==" decodes to one byte and passes, while "abc" throws FormatException and
        /// fails. Whitespace-only input is rejected before any decoding.
        /// </summary>
        private bool BeValidFile(string documentFile)
        {
            if (string.IsNullOrWhiteSpace(documentFile))
            {
                return false;
            }

            try
            {
                // Check if the content of documentFile can be converted to Base64 and then to a byte array
                var fileBytes = Convert.FromBase64String(documentFile);
                return fileBytes.Length > 0; // Ensure the file has content
            }
            catch (FormatException)
            {
                return false; // If Base64 conversion fails, it's not a valid file
            }
        }
    }
}
