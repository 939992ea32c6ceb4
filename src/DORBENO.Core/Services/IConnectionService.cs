/*
 * Lists connections matching a request as an array, wrapped in a Response.
 */
using DORBENO.Core.DTO;
using DORBENO.Core.Models;
using DORBENO.Core.Models.Request;

namespace DORBENO.Core.Services;

public interface IConnectionService
{
    Task<Response<ConnectionListItemDTO[]>> ListConnections(ListConnectionRequest request);
}
