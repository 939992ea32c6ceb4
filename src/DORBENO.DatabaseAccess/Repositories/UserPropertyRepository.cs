/*
 * Keeps a user's refresh token and its expiry as two name/value property rows, named
 * "RefreshToken" and "RefreshTokenExpiry", and deletes them again. User names are matched
 * case-insensitively by lowering both sides inside the query. Removals and inserts are staged on
 * the context and committed by a single SaveChangesAsync per method.
 */
using DORBENO.DatabaseAccess.Interfaces;
using DORBENO.DatabaseAccess.FenvozoDataContext;
using DORBENO.DatabaseAccess.FenvozoDataModels;
using Microsoft.EntityFrameworkCore;

namespace DORBENO.DatabaseAccess.Repositories
{
    public class UserPropertyRepository : FENVOZORepository<AtuserProperty>, IUserPropertyRepository
    {
        private readonly GalveVik2015Context _projectDB;

        public UserPropertyRepository(GalveVik2015Context context) : base(context)
        {
            _projectDB = context;
        }

        /// <summary>
        /// The old rows are removed and new ones are added in one save, so a replace is written
        /// together. The bool is whether SaveChangesAsync reported any affected rows.
        /// </summary>
        public async Task<bool> AddOrUpdateRefreshTokenData(string userName, string refreshToken,
            DateTime refreshTokenExpiry)
        {
            // FirstOrDefaultAsync picks a single row, so only that one existing token row is
            // staged for removal.
            var userProperty = await _projectDB.AtuserProperties.FirstOrDefaultAsync(uProperty =>
                uProperty.PropertyName == "RefreshToken" && uProperty.UserName.ToLower() == userName.ToLower());
            if (userProperty != null)
            {
                _projectDB.AtuserProperties.RemoveRange(userProperty);
            }

            // The new row keeps the user name exactly as passed, not lowered.
            var newRefreshToken = new AtuserProperty
                {UserName = userName, PropertyName = "RefreshToken", PropertyValue = refreshToken};
            _projectDB.AtuserProperties.Add(newRefreshToken);

            var userExpiryProperty = await _projectDB.AtuserProperties.FirstOrDefaultAsync(uProperty =>
                uProperty.PropertyName == "RefreshTokenExpiry" && uProperty.UserName.ToLower() == userName.ToLower());
            if (userExpiryProperty != null)
            {
                _projectDB.AtuserProperties.RemoveRange(userExpiryProperty);
            }

            var newRefreshTokenExpiry = new AtuserProperty
            {
                UserName = userName,
                PropertyName = "RefreshTokenExpiry",
                PropertyValue = refreshTokenExpiry.ToString(System.Globalization.CultureInfo.InvariantCulture)
            };
            _projectDB.Add(newRefreshTokenExpiry);

            return await _projectDB.SaveChangesAsync() > 0;
        }

        /// <summary>
        /// Returns true when there is nothing to delete; otherwise it returns whether the save
        /// affected rows.
        /// </summary>
        public async Task<bool> RemoveRefreshTokenData(string userName)
        {
            var results =
                _projectDB.AtuserProperties.Where(uProperty =>
                    uProperty.UserName.ToLower() == userName.ToLower() &&
                    (uProperty.PropertyName == "RefreshToken" || uProperty.PropertyName == "RefreshTokenExpiry"));
            // Any() runs the query once, and RemoveRange enumerates it again to load the rows it
            // marks deleted.
            if (results.Any())
            {
                _projectDB.AtuserProperties.RemoveRange(results);
                return await _projectDB.SaveChangesAsync() > 0;
            }
            return true;
        }
    }
}
