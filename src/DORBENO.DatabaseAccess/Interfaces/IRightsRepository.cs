using DORBENO.Core.Enums;
using DORBENO.Core.Models.Request;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DORBENO.DatabaseAccess.FenvozoDataModels;

namespace DORBENO.DatabaseAccess.Interfaces
{
    public interface IRightsRepository : IIWSRepository<Atright>
    {
        /// <summary>
        /// There are three overloads: one optional allow right with any number of object ids, any
        /// number of allow rights with no object ids, or both given as arrays.
        /// </summary>
        Task<List<Atright>> ListUserRelatedRights(string userName, ObjectType? objectType,
            ATRightAllowRight? allowRight = null, params Guid[] objectIds);

        Task<List<Atright>> ListUserRelatedRights(string userName, ObjectType? objectType,
            params ATRightAllowRight[] allowRights);

        /// <summary>
        /// Pass both arrays explicitly to reach this overload.
        /// </summary>
        Task<List<Atright>> ListUserRelatedRights(string userName, ObjectType? objectType,
            ATRightAllowRight[] allowRights, Guid[] objectIds);

        /// <summary>
        /// Updates or inserts a a list of right items for specified objectIds.
        /// </summary>
        /// <param name="itemsToUpdate">Rights to update/insert/delete.</param>
        /// <returns>
        /// An integer that indicates how many rows were affected.
        /// </returns>
        Task<int> UpdateRight(List<RightRequestItem> itemsToUpdate);

    }
}
