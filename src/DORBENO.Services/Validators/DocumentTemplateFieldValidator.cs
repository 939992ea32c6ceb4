/*
 * Checks one document template field definition: a name of at most 255 characters, a defined field
 * type, and a default value that a non-nullable field must supply, that a String field keeps
 * within 255 characters, and that must parse as the field's type.
 */
using FluentValidation;
using DORBENO.Core.Models.Request;
using DORBENO.Core.Helpers;

namespace DORBENO.Services.Validators;

public class DocumentTemplateFieldValidator : AbstractValidator<DocumentTemplateField>
{
    public DocumentTemplateFieldValidator()
    {
        RuleFor(x => x.Name).NotEmpty().WithMessage("Field name is required.").MaximumLength(255).WithMessage("Field name must not exceed 255 characters.");

        RuleFor(x => x.FieldType).IsInEnum().WithMessage("Invalid field type.");

        When(x => !x.IsNullable, () =>
        {
            RuleFor(x => x.DefaultValue)
                .NotNull()
                .NotEmpty().WithMessage("Default value is required when the field is not nullable.");
        });

        When(x => x.FieldType == Core.Enums.ATDocumentFieldType.String, () =>
        {
            RuleFor(x => x.DefaultValue)
                .MaximumLength(255).WithMessage("Default value must not exceed 255 characters for String type.");
        });

        // Null or empty defaults skip the parse check, so a nullable field with no default passes,
        // while a non-nullable one without a default is already rejected by the rule above.
        RuleFor(x => x.DefaultValue)
            .Must((field, defaultValue) => string.IsNullOrEmpty(defaultValue) || TypeHelpers.IsParsable(field.FieldType, defaultValue!))
            .WithMessage(field => $"Default value {field.DefaultValue} for field '{field.Name}' does not match the field type {field.FieldType.ToString()}.");
    }
}
