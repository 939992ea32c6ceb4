/*
 * Lists the buttons selected by a button request, wrapped in a CodeResponse.
 */
using DORBENO.Core.DTO;
using DORBENO.Core.Models;
using DORBENO.Core.Models.Request;

namespace DORBENO.Core.Services;

public interface IButtonService
{
    Task<CodeResponse<List<ButtonListItemDTO>>> ListButtons(ButtonRequest buttonRequest);
}
