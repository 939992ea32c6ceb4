using System.Threading.Tasks;
using DORBENO.DatabaseAccess.FenvozoDataModels;

namespace DORBENO.DatabaseAccess.Interfaces
{
    /// <summary>
    /// Interface for managing and retrieving user properties from the data source.
    /// </summary>
    public interface IUserPropertyRepository : IIWSRepository<AtuserProperty>
    {
        /// <summary>Clears the refresh token and expiry for the specified user, 
        /// effectively invalidating any long-lived sessions.</summary>
        /// <param name="userName">The ID of the user whose refresh token data should be cleared.</param>
        /// <returns>
        /// True, indicating that the operation was successful.
        /// </returns>
        Task<bool> RemoveRefreshTokenData(string userName);

        /// <summary>
        /// Updates or inserts a property value for a given user.
        /// </summary>
        /// <param name="userName">The Id of the user for whom the property is to be updated or inserted.</param>
        /// <param name="refreshToken">The refresh token to use</param>
        /// <param name="refreshTokenExpiry">The expiry date of the refresh token</param>
        /// <returns>
        /// True, indicating that the operation was successful.
        /// </returns>
        Task<bool> AddOrUpdateRefreshTokenData(string userName, string refreshToken, System.DateTime refreshTokenExpiry);
    }
}
