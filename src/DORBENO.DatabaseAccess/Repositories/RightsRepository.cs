/*
 * Reads the rights a user gets from the groups it belongs to, and toggles group rights on or off.
 * Each read overload finds users by name, follows their Parents and collects each parent's
 * Atrights. It then narrows the result with optional filters, logs the generated SQL and runs the
 * query without change tracking. UpdateRight works the other way: each request item either deletes
 * the matching right row or inserts a new one, and the whole batch is saved and committed in one
 * transaction or rolled back together.
 */
using DORBENO.Core.Enums;
using DORBENO.Core.Models.Request;
using DORBENO.DatabaseAccess.Interfaces;
using DORBENO.DatabaseAccess.FenvozoDataContext;
using DORBENO.DatabaseAccess.FenvozoDataModels;
using Microsoft.EntityFrameworkCore;
using Serilog;

namespace DORBENO.DatabaseAccess.Repositories
{
    public class RightsRepository : FENVOZORepository<Atright>, IRightsRepository
    {
        private GalveVik2015Context _context;
        private ILogger _logger;

        public RightsRepository(GalveVik2015Context context, ILogger logger) : base(context)
        {
            _context = context;
            _logger = logger;
        }

        /// <summary>
        /// This overload matches the user name exactly, unlike the other two, which ignore case. It
        /// takes a single allow-right value and any number of object ids.
        /// </summary>
        public async Task<List<Atright>> ListUserRelatedRights(string userName, ObjectType? objectType, ATRightAllowRight? allowRight = null, params Guid[] objectIds)
        {
            //Get all the groups which the user belons to
            //Get all the rights that the user possesses

            IQueryable<Atright> query = _context.Atusers.AsNoTracking()
                .Where(user => user.UserName == userName)
                .SelectMany(user => user.Parents)
                .SelectMany(parent => parent.Atrights);

            // A null objectType adds no filter. The nullable enum is cast to int because the
            // column stores the enum's numeric value.
            if (objectType.HasValue)
                query = query.Where(right => right.ObjectType == (int)objectType);

            if (allowRight.HasValue)
                query = query.Where(right => right.AllowRights == (int)allowRight);

            // Calling with no ids gives an empty params array, so all object ids pass. Otherwise
            // Contains becomes a SQL IN list, so three ids give an IN with three values.
            if (objectIds.Length > 0)
            {
                query = query.Where(right => objectIds.Contains(right.ObjectGuid));
            }

            // ToQueryString only renders the SQL text and does not run the query, so the query
            // still runs once, at ToListAsync.
            var queryString = query.ToQueryString();
            _logger.Information("Query: {QueryString}", queryString);

            return await query.ToListAsync();
        }

        /// <summary>
        /// Both sides are lowercased, so "Admin" and "admin" find the same user. Any number of
        /// allow-right values may be given, and none means no filter on that column.
        /// </summary>
        public async Task<List<Atright>> ListUserRelatedRights(string userName, ObjectType? objectType, params ATRightAllowRight[] allowRights)
        {
            //Get all the groups which the user belons to
            //Get all the rights that the user possesses

            IQueryable<Atright> query = _context.Atusers.AsNoTracking()
                .Where(user => user.UserName.ToLower() == userName.ToLower())
                .SelectMany(user => user.Parents)
                .SelectMany(parent => parent.Atrights);

            if (objectType.HasValue)
                query = query.Where(right => right.ObjectType == (int)objectType);

            if (allowRights.Length > 0)
            {
                // The int column is cast to the enum so it can be compared with the array, which
                // becomes an IN list over those values.
                query = query.Where(right => allowRights.Contains((ATRightAllowRight)right.AllowRights));
            }

            var queryString = query.ToQueryString();
            _logger.Information("Query: {QueryString}", queryString);

            return await query.ToListAsync();
        }

        /// <summary>
        /// Combines the allow-right set and the object-id set. Both are plain arrays, so callers
        /// pass an empty array to skip either filter.
        /// </summary>
        public async Task<List<Atright>> ListUserRelatedRights(string userName, ObjectType? objectType, ATRightAllowRight[] allowRights, Guid[] objectIds)
        {
            //Get all the groups which the user belons to
            //Get all the rights that the user possesses

            IQueryable<Atright> query = _context.Atusers.AsNoTracking()
                .Where(user => user.UserName.ToLower() == userName.ToLower())
                .SelectMany(user => user.Parents)
                .SelectMany(parent => parent.Atrights);

            if (objectType.HasValue)
                query = query.Where(right => right.ObjectType == (int)objectType);

            if (allowRights.Length > 0)
            {
                query = query.Where(right => allowRights.Contains((ATRightAllowRight)right.AllowRights));
            }

            if (objectIds.Length > 0)
            {
                query = query.Where(right => objectIds.Contains(right.ObjectGuid));
            }

            var queryString = query.ToQueryString();
            _logger.Information("Query: {QueryString}", queryString);

            return await query.ToListAsync();
        }

        /// <summary>
        /// Returns SaveChanges' row count, which covers every change the shared context is
        /// tracking. With three items, one of which already exists, one row is deleted and two are
        /// inserted, so the call returns 3.
        /// </summary>
        public async Task<int> UpdateRight(List<RightRequestItem> itemsToUpdate)
        {
            _logger.Information("Updating rights for {Count} items", itemsToUpdate.Count);

            //start transaction
            using (var transaction = _context.Database.BeginTransaction())
            {
                try
                {
                    foreach (var item in itemsToUpdate)
                    {
                        _logger.Information("Processing right for ObjectId: {ObjectId}, ObjectType: {ObjectType}, AllowRight: {AllowRight}, GroupId: {GroupId}", item.ObjectId, item.ObjectType, item.AllowRight, item.GroupId);
                        //Test if right already exists and if so, remove it
                        var existingRight = _context.Atrights.FirstOrDefault(right =>
                            right.AllowRights == (int)item.AllowRight &&
                            right.ObjectGuid == item.ObjectId &&
                            right.ObjectType == (int)item.ObjectType &&
                            right.UserGuid == item.GroupId);

                        if (existingRight != null)
                        {
                            _logger.Information("Existing right found for Object Type {Type} with id {ObjectId} with {right} right for group {group}, deleting it", item.ObjectType, item.ObjectId, item.AllowRight, item.GroupId);
                            _context.Atrights.Remove(existingRight);
                        }
                        else
                        {
                            _logger.Information("Inserting right for ObjectId: {ObjectId}, ObjectType: {ObjectType}, AllowRight: {AllowRight}, GroupId: {GroupId}", item.ObjectId, item.ObjectType, item.AllowRight, item.GroupId);
                            _context.Atrights.Add(new Atright
                            {
                                AllowRights = (int)item.AllowRight,
                                ObjectGuid = item.ObjectId,
                                ObjectType = (int)item.ObjectType,
                                UserGuid = item.GroupId,
                            });
                        }
                    }
                    // Save all changes in one transaction
                    var result = _context.SaveChanges();
                    _logger.Information("Successfully updated {Count} rights", result);
                    // Commits only after SaveChanges has written every delete and insert, so the
                    // batch lands all at once.
                    await transaction.CommitAsync();
                    return result;
                }
                catch (Exception ex)
                {
                    // Rolls back writes that SaveChanges has already flushed. The bare throw then
                    // rethrows with the original stack trace.
                    await transaction.RollbackAsync();
                    _logger.Error(ex, "An error occurred while updating rights.");
                    throw;
                }
            }
        }
    }
}
