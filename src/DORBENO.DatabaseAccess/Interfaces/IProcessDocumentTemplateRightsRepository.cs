/*
 * Extends the generic repository for process document template rights with a batch update from
 * default-template requests that returns an integer.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using DORBENO.Core.Models.Request.Process;
using DORBENO.DatabaseAccess.FenvozoDataModels;

namespace DORBENO.DatabaseAccess.Interfaces
{
    public interface IProcessDocumentTemplateRightsRepository : IIWSRepository<AtprocessDocumentTemplateRight>
    {
        Task<int> UpdateLimitTemplate(List<UpdateProcessDefaultTemplateRequest> request);
    }
}
