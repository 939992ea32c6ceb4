using System.Threading.Tasks;
using DORBENO.DatabaseAccess.FenvozoDataModels;

namespace DORBENO.DatabaseAccess.Interfaces
{
    /// <summary>
    /// The upsert is keyed by the pair fieldId and workItemId, the same pattern as the option
    /// repository.
    /// </summary>
    public interface IFieldInstanceStringRepository : IIWSRepository<AtfieldInstanceString>
    {
        /// <summary>
        /// Saves a string value into an existing or a new <see cref="AtfieldInstanceString"/> record and returns true if successful.
        /// </summary>
        /// <param name="fieldId">Field id of the instance.</param>
        /// <param name="workItemId">Work item id of the instance.</param>
        /// <param name="newValue">String value of the instance.</param>
        /// <returns>A boolean denoting that the operation has been successful</returns>
        Task<bool> UpdateOrInsertValueAsync(int fieldId, int workItemId, string newValue);
    }
}
