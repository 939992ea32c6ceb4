/*
 * Signs a list of work items for the given user name, with the result wrapped in a CodeResponse.
 */
using DORBENO.Core.DTO;

using DORBENO.Core.Models;
using DORBENO.Core.Models.Request;

namespace DORBENO.Core.Services;

public interface ISignatureService
{
    Task<CodeResponse<SignatureResponseDTO>> SignWorkItemList(SignWorkitemListRequest signRequest, string userName);
}
