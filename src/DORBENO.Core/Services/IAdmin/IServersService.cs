/*
 * Manages admin servers, each keyed by its host name string rather than a number. Reads, creates
 * and updates return CodeResponse, and the delete returns a bool.
 */
using DORBENO.Core.DTO.IAdmin.Servers;
using DORBENO.Core.Models;

namespace DORBENO.Core.Services.IAdmin;

public interface IServersService
{
    Task<CodeResponse<List<ServerDetailsDTO>>> GetServersAsync();
    Task<CodeResponse<ServerDetailsDTO>> GetServerDetailsAsync(string hostName);
    Task<CodeResponse<ServerDetailsDTO>> CreateServerAsync(CreateServerRequestDTO createServerRequest);
    /// <summary>
    /// The host name selects the server and the request holds the new values.
    /// </summary>
    Task<CodeResponse<ServerDetailsDTO>> UpdateServerAsync(string hostName, UpdateServerRequestDTO updateServerRequest);
    Task<bool> DeleteServerAsync(string hostName);
}
