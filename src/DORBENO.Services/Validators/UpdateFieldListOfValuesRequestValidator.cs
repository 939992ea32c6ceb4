using FluentValidation;
using DORBENO.Core.Models.Request;
using DORBENO.DatabaseAccess.Interfaces;

namespace DORBENO.Services.Validators;

/// <summary>
/// Defines a validator for instances of <see cref="UpdateFieldListOfValuesRequest"/>.
/// </summary>
public class UpdateFieldListOfValuesRequestValidator : AbstractValidator<UpdateFieldListOfValuesRequest>
{
	/// <summary>
	/// Initializes an instance of the <see cref="UpdateFieldListOfValuesRequestValidator"/> class and defines the validation rules.
	/// </summary>
	/// <param name="fieldDefinitionRepository">
	/// The field definition repository to use for evaluating options.
	/// </param>
	public UpdateFieldListOfValuesRequestValidator(IFieldDefinitionRepository fieldDefinitionRepository)
	{
		// Zero is the default for an unset ID, so rejecting zero and negatives treats a missing ID
		// as absent.
		this.RuleFor(x => x.WorkItemId).GreaterThan(0).WithMessage("Work item ID is required.");
		// A null or empty list fails here; every entry is then checked against the field
		// definitions in the repository.
		this.RuleFor(x => x.UpdatedFields).NotEmpty().WithMessage("At least one field is required.").ForEach(field => field.SetValidator(new UpdateFieldValueRequestValidator(fieldDefinitionRepository)));
	}
}
