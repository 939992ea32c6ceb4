/*
 * Validates one folder field value against its declared FieldInstanceType. The id, name and type
 * are checked on their own. The value then passes through a length limit for String and a parse
 * check for its type. For Option only, it is also looked up among the allowed options that the
 * field definition repository returns for FolderFieldId.
 */
using FluentValidation;
using DORBENO.Core.Enums;
using DORBENO.Core.Models.Request;
using DORBENO.DatabaseAccess.Interfaces;
using System;
using System.Globalization;
using System.Linq;

namespace DORBENO.Services.Validators
{
    public class CreateFolderFieldValueRequestValidator : AbstractValidator<CreateFolderFieldValueRequest>
    {
        public CreateFolderFieldValueRequestValidator(IFieldDefinitionRepository fieldDefinitionRepository)
        {
            RuleFor(x => x.FolderFieldId)
                .GreaterThan(0)
                .WithMessage("FolderFieldId should be greater than 0.");

            RuleFor(x => x.FolderFieldName)
                .NotNull()
                .NotEmpty()
                .WithMessage("FolderFieldName should not be null or empty.");

            RuleFor(x => x.FolderFieldType)
                .IsInEnum()
                .WithMessage("FolderFieldType value should be in scope of enum FieldInstanceType.");

            RuleFor(x => x.FolderFieldValue)
                .MaximumLength(255)
                .When(x => x.FolderFieldType == FieldInstanceType.String).WithMessage("FolderFieldValue must not exceed 255 characters for String type.");

            RuleFor(x => x.FolderFieldValue)
                .Must((request, folderFieldValue) => IsParsableToType(folderFieldValue, request.FolderFieldType))
                .WithMessage("FolderFieldValue should be parsable to the type mentioned in FolderFieldType.");

            // The type test comes first, so the repository is queried only for Option fields; the
            // value must exactly equal one of the returned options.
            RuleFor(x => x.FolderFieldValue)
                .Must((request, folderFieldValue) => request.FolderFieldType != FieldInstanceType.Option || fieldDefinitionRepository.ListFieldOptionsByFieldIdAsync(request.FolderFieldId).Result.Contains(folderFieldValue))
                .WithMessage(request => $"FolderFieldValue {request.FolderFieldValue} is not a valid option based on the field definition's evaluated SQL query.");
        }

        /// <summary>
        /// String and Option always pass here, because Option values are checked against the
        /// repository rule above; any enum value without a case fails.
        /// </summary>
        private bool IsParsableToType(string value, FieldInstanceType type)
        {
            switch (type)
            {
                case FieldInstanceType.Number:
                    // NumberStyles.Number allows a sign, decimals and thousands separators but no
                    // exponent, so "1,234.5" parses to 1234.5 and passes while "1e5" fails; the
                    // parsed value must also lie between -10^25 and 10^25 inclusive.
                    return decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out decimal parsedValue)
                        && parsedValue >= -10000000000000000000000000.000m && parsedValue <= 10000000000000000000000000.000m;

                case FieldInstanceType.Date:
                    // Parses with the current culture's date formats, unlike the invariant-culture
                    // number check above.
                    return DateTime.TryParse(value, out _);

                case FieldInstanceType.String:
                    return true;

                case FieldInstanceType.Option:
                    return true;
        
                default:
                    return false;
            }
        }
    }
}
