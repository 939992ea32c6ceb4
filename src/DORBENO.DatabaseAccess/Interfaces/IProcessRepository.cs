using System.Collections.Generic;
using System.Threading.Tasks;
using DORBENO.Core.Enums;
using DORBENO.DatabaseAccess.FenvozoDataModels;
using DORBENO.Core.Models.Request;
using DORBENO.Core.Models.Request.Process;

namespace DORBENO.DatabaseAccess.Interfaces
{
    public interface IProcessRepository : IIWSRepository<AtprocessDefinition>
    {
        /// <summary>
        /// latestVersionOnly is false by default. Pass true to limit the result to latest versions.
        /// </summary>
        Task<IReadOnlyCollection<AtprocessDefinition>> GetAllowedProcesses(string userName, bool latestVersionOnly = false);

        /// <summary>
        /// Retrieves the allowed rights for a specified process and user.
        /// </summary>
        /// <param name="request">Selects what processes to use, as well as who is asking</param>
        /// <returns>
        /// An <see cref="ATRightAllowRight"/> array, where the values represent the allowed rights.
        /// </returns>
        /// <remarks>
        /// Result is limited to <code>[ACCESS, FILE, HANDLE_ATTACHED]</code> subset of <see cref="ATRightAllowRight"/>.
        /// </remarks>
        Task<ATRightAllowRight[]> ListProcessesAllowedRights(ListProcessAllowedRights request);

        /// <summary> Gets process definitions based on the supplied request</summary>
        /// <returns>
        /// A collection of <see cref="AtprocessDefinition"/> objects, each representing an process with the allowed templates defined.
        /// </returns>
        /// <remarks>
        /// For each process, a list of allowed templates for the user is included.
        /// </remarks>
        Task<AtprocessDefinition> ListProcessesAllowedTemplates(ListProcessAllowedTemplatesRequest listProcessAllowedTemplatesRequest);
        /// <summary>
        /// Single-request form. IProcessDocumentTemplateRightsRepository.UpdateLimitTemplate takes
        /// a list of the same type.
        /// </summary>
        Task<int> UpdateProcessDefaultTemplate(UpdateProcessDefaultTemplateRequest request);
    }
}
