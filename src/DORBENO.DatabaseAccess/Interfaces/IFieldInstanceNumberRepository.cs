using System.Threading.Tasks;
using DORBENO.DatabaseAccess.FenvozoDataModels;

namespace DORBENO.DatabaseAccess.Interfaces
{
    /// <summary>
    /// newValue is non-nullable, so this method cannot set FieldValue back to null. The column is
    /// decimal(18, 6), so a value may have at most 12 integer digits and 6 fractional ones.
    /// </summary>
    public interface IFieldInstanceNumberRepository : IIWSRepository<AtfieldInstanceNumber>
    {
        /// <summary>
        /// Saves decimal value into an existing or a new <see cref="AtfieldInstanceNumber"><c>AtfieldInstanceNumber</c></see> record and returns true if successful.
        /// </summary>
        /// <param name="fieldId"><see cref="AtfieldInstanceNumber.FieldId"><c>FieldId</c></see> of the instance.</param>
        /// <param name="workItemId"><see cref="AtfieldInstanceNumber.WorkItemId"><c>WorkItemId</c></see> of the instance.</param>
        /// <param name="newValue"><see cref="AtfieldInstanceNumber.FieldValue"><c>FieldValue</c></see> of the instance.</param>
        /// <remarks>
        /// Both <see cref="AtfieldInstanceNumber.FieldId"><c>FieldId</c></see> and <see cref="AtfieldInstanceNumber.WorkItemId"><c>WorkItemId</c></see> are used to uniqualify the record,
        /// therefore they are required parameters.
        /// </remarks>
        /// <returns>A boolean denoting that the operation has been successful</returns>
        Task<bool> UpdateOrInsertValueAsync(int fieldId, int workItemId, decimal newValue);
    }
}
