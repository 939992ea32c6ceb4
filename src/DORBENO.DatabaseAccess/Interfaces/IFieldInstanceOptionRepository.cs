using System.Threading.Tasks;
using DORBENO.DatabaseAccess.FenvozoDataModels;

namespace DORBENO.DatabaseAccess.Interfaces
{
    /// <summary>
    /// The upsert is keyed by the pair fieldId and workItemId. The value is stored as a string.
    /// </summary>
    public interface IFieldInstanceOptionRepository : IIWSRepository<AtfieldInstanceOption>
    {
        /// <summary>
        /// Saves an option value into an existing or a new <see cref="AtfieldInstanceOption"/> record and returns true if successful.
        /// </summary>
        /// <param name="fieldId">Field id of the instance.</param>
        /// <param name="workItemId">Work item id of the instance.</param>
        /// <param name="newValue">Option value of the instance.</param>
        /// <returns>A boolean denoting that the operation has been successful</returns>
        Task<bool> UpdateOrInsertValueAsync(int fieldId, int workItemId, string newValue);
    }
}
