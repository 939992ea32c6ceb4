/*
 * Requires a user name that belongs to an existing user and a non-empty refresh token; the token
 * itself is not compared with any stored value here.
 */
using FluentValidation;
using DORBENO.Core.Models.Request;
using DORBENO.DatabaseAccess.Interfaces;

namespace DORBENO.Services.Validators;

public class RefreshTokenRequestValidator : AbstractValidator<RefreshTokenRequest>
{
    public RefreshTokenRequestValidator(IUserRepository userRepository)
    {
        RuleFor(x => x.UserName)
            .NotEmpty()
            .WithMessage("User name is required and should not be empty.")
            .DependentRules(() =>
            {
                // Runs only after the name passes NotEmpty, so no lookup is made for a blank name;
                // both sides are lowered, so "ADMIN" matches a stored "admin".
                RuleFor(x => x.UserName)
                    .Must((userName) => userRepository.AnyAsync(user => user.UserName.ToLower() == userName.ToLower()).Result)
                    .WithMessage("User with the specified user name does not exist.");
            });
        
        RuleFor(x => x.RefreshToken)
        .NotEmpty()
        .WithMessage("Refresh token is required and should not be empty.");
    }
}
