/*
 * Loads one user by name, compared case-insensitively, as a read-only projection. The projection
 * holds the user's name fields, only its "Email" and "Password" properties, and the name fields of
 * each parent entry. The generated SQL is logged before the query runs, and the first match or
 * null is returned, with a warning logged on no match.
 */
using Microsoft.EntityFrameworkCore;
using Serilog;
using DORBENO.DatabaseAccess.FenvozoDataContext;
using DORBENO.DatabaseAccess.FenvozoDataModels;
using DORBENO.DatabaseAccess.Interfaces;

namespace DORBENO.DatabaseAccess.Repositories
{
    public class UserRepository : FENVOZORepository<Atuser>, IUserRepository
    {
        private readonly GalveVik2015Context _projectDB;
        private readonly ILogger _log;

        public UserRepository(GalveVik2015Context context, ILogger logger) : base(context)
        {
            _projectDB = context;
            _log = logger;
        }

        /// <summary>
        /// Despite the non-nullable return type, the result is null when no user matches. The
        /// returned objects are freshly built projections, so edits to them are not saved unless
        /// they are attached to a context.
        /// </summary>
        public async Task<Atuser> GetUserWithGroupsAsync(string userName)
        {
            _log.Information("Starting GetUserWithGroupsAsync for user: {UserName}", userName);

            // The Where comes after the Select but still becomes the SQL filter on user name. The
            // property subquery also keeps only the two named properties for that user.
            var userQuery = _projectDB.Atusers
                .AsNoTracking()
                .Select(atUser => new Atuser
                {
                    UserName = atUser.UserName,
                    DisplayName = atUser.DisplayName,
                    ObjectId = atUser.ObjectId,
                    AtuserProperties = atUser.AtuserProperties
                        .Where(userProperty => userProperty.UserName.ToLower() == userName.ToLower() &&
                                               (userProperty.PropertyName == "Email" ||
                                                userProperty.PropertyName == "Password"))
                        .Select(userProperty => new AtuserProperty
                        {
                            UserName = userProperty.UserName,
                            PropertyName = userProperty.PropertyName,
                            PropertyValue = userProperty.PropertyValue
                        }).ToList(),
                    Parents = atUser.Parents.Select(g => new Atuser
                    {
                        UserName = g.UserName,
                        DisplayName = g.DisplayName,
                        ObjectId = g.ObjectId
                    }).ToList()
                })
                .Where(atUser => atUser.UserName.ToLower() == userName.ToLower());

            var generatedQuery = userQuery.ToQueryString();
            _log.Information("Generated SQL query for GetUserWithGroupsAsync: {Query}", generatedQuery);

            // There is no ordering, so if two users differ only by letter case, which one comes
            // back is not fixed.
            var user = await userQuery.FirstOrDefaultAsync();

            if (user == null)
            {
                _log.Warning("No user found for username: {UserName}", userName);
            }
            else
            {
                _log.Information("User found for username: {UserName}", userName);
            }

            return user;
        }
    }
}
