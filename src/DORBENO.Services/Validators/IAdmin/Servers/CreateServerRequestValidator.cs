/*
 * Validates a create-server request. The host name is required, limited to 255 characters, and
 * must not already be in use. The log file is required and bounded, and the log level, limit and
 * interval must all be strictly positive.
 */
using FluentValidation;
using DORBENO.Core.DTO.IAdmin.Servers;
using DORBENO.DatabaseAccess.Interfaces.IAdmin;

namespace DORBENO.Services.Validators.IAdmin.Servers
{
    public class CreateServerRequestValidator : AbstractValidator<CreateServerRequestDTO>
    {
        public CreateServerRequestValidator(IServerRepository serverRepository)
        {
            // Uniqueness is checked by blocking on the repository's name lookup through .Result,
            // and any existing match fails the rule. An exception from the lookup is not caught
            // here, so it escapes validation.
            RuleFor(x => x.HostName).NotEmpty().WithMessage("Server host name is required.")
                                  .MaximumLength(255).WithMessage("Server host name must not exceed 255 characters.") 
                                  .Must(hostName => serverRepository.GetByNameAsync(hostName).Result == null)
                                  .WithMessage("Server host name must be unique.");
            RuleFor(x => x.LogLevel).GreaterThan(0).WithMessage("Server log level must be greater than 0.");
            RuleFor(x => x.LogFile).NotEmpty().WithMessage("Server log file is required.")
                                  .MaximumLength(255).WithMessage("Server log file must not exceed 255 characters.");
            RuleFor(x => x.Limit).GreaterThan(0).WithMessage("Server limit must be greater than 0.");
            RuleFor(x => x.Interval).GreaterThan(0).WithMessage("Server interval must be greater than 0.");
        }
    }
}
