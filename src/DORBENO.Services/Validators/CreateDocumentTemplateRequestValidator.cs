/*
 * Validates a request to create a document template. Name, description and type are checked first.
 * Then one of two rule groups, chosen by TemplateType, decides whether the data connection id and
 * database name must be absent or present. Finally each entry in Fields goes to a per-field
 * validator. The name rule queries the document cabinet repository and blocks on its result, so
 * running this validator needs a working repository.
 */
using FluentValidation;
using DORBENO.Core.Enums;
using DORBENO.Core.Models.Request;
using DORBENO.DatabaseAccess.Interfaces;
using DORBENO.DatabaseAccess.FenvozoDataModels;

namespace DORBENO.Services.Validators
{
    public class CreateDocumentTemplateRequestValidator : AbstractValidator<CreateDocumentTemplateRequest>
    {
        public CreateDocumentTemplateRequestValidator(IDocumentCabinetRepository documentCabinetRepository)
        {
            RuleFor(x => x.TemplateName)
                .NotEmpty()
                .WithMessage("Template name is required.")
                .MaximumLength(100)
                .WithMessage("Template name must not exceed 100 characters.")
                .Must(templateName => !documentCabinetRepository.AnyAsync(dc => dc.CabinetName == templateName).Result)
                .WithMessage("A database with the same name already exists.");

            RuleFor(x => x.Description)
                .NotEmpty()
                .WithMessage("Description is required.")
                .MaximumLength(500)
                .WithMessage("Description must not exceed 500 characters.");

            RuleFor(x => x.TemplateType)
                .IsInEnum()
                .WithMessage("Invalid template type.");

            When(x => x.TemplateType == ATTemplateType.Document, () =>
            {
                RuleFor(x => x.DataConnectionId)
                    .Null()
                    .WithMessage("Data connection ID must be null for Document template type.");

                RuleFor(x => x.DatabaseName)
                    .Null()
                    .WithMessage("Database name must be null for Document template type.");
            });

            // This condition is the negation of the one above, so each request falls into exactly
            // one group: Document forbids both connection fields, and any other type requires
            // both.
            When(x => x.TemplateType != ATTemplateType.Document, () =>
            {
                RuleFor(x => x.DataConnectionId)
                    .NotNull().WithMessage("Data connection ID is required.")
                    .GreaterThan(0).WithMessage("Data connection ID is required and must be greater than 0.");

                RuleFor(x => x.DatabaseName)
                    .NotNull()
                    .NotEmpty().WithMessage("Database name is required.")
                    .WithMessage("Database name is required.");
            });

            RuleFor(x => x.Fields)
                .NotEmpty()
                .WithMessage("At least one field is required.")
                .ForEach(field =>
                {
                    field.SetValidator(new DocumentTemplateFieldValidator());
                });
        }
    }
}
