/*
 * Updates rights and lists the rights set on processes and on queues.
 */
using DORBENO.Core.DTO;
using DORBENO.Core.Models;
using DORBENO.Core.Models.Request;
using DORBENO.Core.Models.Request.Process;

namespace DORBENO.Core.Services;

public interface IRightsService
{
    /// <summary>
    /// Returns a plain Task with no result, unlike the two list methods.
    /// </summary>
    Task UpdateRights(UpdateRightRequest request);
    Task<Response<ProcessPermissionsDTO>> ListProcessRights(ListProcessRightsRequest request);
    Task<Response<QueuePermissionDTO>> ListQueuesRights(ListQueuesRightsRequest request);
}
