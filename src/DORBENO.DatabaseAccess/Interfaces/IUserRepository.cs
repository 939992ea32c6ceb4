using System.Threading.Tasks;
using DORBENO.DatabaseAccess.FenvozoDataContext;
using DORBENO.DatabaseAccess.FenvozoDataModels;

namespace DORBENO.DatabaseAccess.Interfaces
{
    /// <summary>Defines methods for accessing and retrieving user data from the data source, including their properties and group memberships.</summary>
    public interface IUserRepository : IIWSRepository<Atuser>
    {
        /// <summary>
        /// Asynchronously retrieves a user from the database, including navigation properties.
        /// </summary>
        /// <param name="userName">The name of the user.</param>
        /// <returns>A task that represents the asynchronous operation. If the user with the specified name is not found, null is returned.</returns>
        Task<Atuser> GetUserWithGroupsAsync(string userName);
    }
}
