/*
 * Declares asynchronous listing, adding, updating and deleting of server records, with lookup by
 * name.
 */
using DORBENO.DatabaseAccess.FenvozoDataModels;

namespace DORBENO.DatabaseAccess.Interfaces.IAdmin;

public interface IServerRepository
{
    Task<List<Atserver>> ListAsync();
    Task<Atserver?> GetByNameAsync(string name);
    Task AddAsync(Atserver entity);
    Task UpdateAsync(Atserver entity);
    Task DeleteAsync(Atserver entity);
}
