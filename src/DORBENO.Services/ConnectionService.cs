/*
 * Lists stored connections of the requested type as DTOs, replacing a null description with an
 * empty string and building the response with success set to true and no error.
 */
using DORBENO.Core.DTO;
using DORBENO.Core.Models;
using DORBENO.Core.Models.Request;
using DORBENO.Core.Services;
using DORBENO.DatabaseAccess.Interfaces;

namespace DORBENO.Services;

public class ConnectionService : IConnectionService
{
    private readonly IConnectionRepository _connectionRepository;
    
    public ConnectionService(IConnectionRepository connectionRepository)
    {
        _connectionRepository = connectionRepository;    
    }

    public async Task<Response<ConnectionListItemDTO[]>> ListConnections(ListConnectionRequest request)
    {
       // The enum is compared through its integer value, since Type is stored as an int.
       var atConnections = await _connectionRepository.ListAsync(
            connection => connection.Type == (int)request.ATConnectionType);
        
        var connectionItems = atConnections.Select(connection => new ConnectionListItemDTO(connection.Id, connection.Name, connection.Description ?? string.Empty, connection.ConnectionString, connection.UserName, connection.Password)).ToArray();
        return new Response<ConnectionListItemDTO[]>(connectionItems, true, null);
    }
 
}
