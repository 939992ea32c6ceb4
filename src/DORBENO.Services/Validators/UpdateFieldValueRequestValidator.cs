/*
 * Checks one field-value update, and is applied to each UpdatedFields entry by
 * UpdateFieldListOfValuesRequestValidator. Two rules query the field definition repository and
 * block on its async results: one requires FieldId to exist when FieldInstanceId is null, and the
 * other requires an Option value to be in that field's option list. The remaining rules check
 * NewValue's format against InstanceType.
 */
using FluentValidation;
using DORBENO.Core.Enums;
using DORBENO.Core.Models.Request;
using DORBENO.DatabaseAccess.Interfaces;

namespace DORBENO.Services.Validators;

/// <summary>
/// Defines a validator for instances of <see cref="UpdateFolderFieldValueRequest"/>.
/// </summary>
public class UpdateFieldValueRequestValidator : AbstractValidator<UpdateFolderFieldValueRequest>
{
	/// <summary>
	/// Initializes an instance of the <see cref="UpdateFieldValueRequestValidator"/> class and defines the validation rules.
	/// </summary>
	/// <param name="fieldDefinitionRepository">
	/// The field definition repository to use for evaluating options.
	/// </param>
	public UpdateFieldValueRequestValidator(IFieldDefinitionRepository fieldDefinitionRepository)
	{
		this.RuleFor(x => x.FieldInstanceId)
			.Must((request, fieldInstanceId) =>
		{
			if (!fieldInstanceId.HasValue)
			{
				// When FieldInstanceId has a value, FieldId is not checked at all.
				return fieldDefinitionRepository.AnyAsync(fd => fd.FieldId == request.FieldId).Result;
			}
			else
			{
				return true;
			}
		})
			.WithMessage(request => $"Field ID {request.FieldId} must match a valid field definition when field instance ID is null.");

		this.RuleFor(x => x.InstanceType)
			.NotNull()
			.WithMessage("Instance type is required.");

		this.RuleFor(x => x.InstanceType)
			.IsInEnum()
			.WithMessage("Invalid instance type.");

		this.RuleFor(x => x.NewValue)
			.Must((request, newValue) =>
			{
				switch (request.InstanceType)
				{
					case FieldInstanceType.Date:
						return DateTime.TryParse(newValue, out _);

					case FieldInstanceType.Number:
						if (!decimal.TryParse(newValue, out decimal value))
						{
							return false;
						}

						// Check precision.
						decimal absValue = Math.Abs(value);
						// Counts integer digits, e.g. 123.45 gives floor(log10 123.45) + 1 = 3;
						// values below 1 count as one digit.
						int precisionBefore = absValue >= 1 ? (int)Math.Floor(Math.Log10((double)absValue)) + 1 : 1;
						int[] bits = decimal.GetBits(value);
						// The scale is in bits 16–23 of the fourth GetBits element, read here as
						// byte 2, so 123.45 yields 2.
						int scale = BitConverter.GetBytes(bits[3])[2];
						// 123.45 gives 3 + 2 = 5 digits, within 28; a scale above 14 fails
						// separately.
						bool validPrecision = precisionBefore + scale <= 28;
						bool validScale = scale <= 14;

						return validPrecision && validScale;

					case FieldInstanceType.String:
						// could be value or reference, so always validate.
						return true;

					case FieldInstanceType.Option:
						return true;

					// Any other InstanceType, including undefined enum values, fails here.
					default:
						return false;
				}
			})
			.WithMessage(request => $"New value {request.NewValue} does not match the instance type {request.InstanceType.ToString()}.");

		this.RuleFor(x => x.NewValue)
		.Must((request, newValue) =>
		{
			if (request.InstanceType != FieldInstanceType.Option)
			{
				return true;
			}

			// Only Option updates reach this query.
			var fieldOptions = fieldDefinitionRepository.ListFieldOptionsByFieldIdAsync(request.FieldId).Result;

			return fieldOptions.Contains(newValue);
		})
		.WithMessage(request => $"New value {request.NewValue} is not a valid option based on the field definition's evaluated SQL query.");
	}
}
