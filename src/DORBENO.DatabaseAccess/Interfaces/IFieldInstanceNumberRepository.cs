using System.Threading.Tasks;
using DORBENO.DatabaseAccess.FenvozoDataModels;

namespace DORBENO.DatabaseAccess.Interfaces
{
    public interface IFieldInstanceNumberRepository : IIWSRepository<AtfieldInstanceNumber>
    {
        /// <summary>
        /// Saves decimal value into an existing or a new <see cref="AtfieldInstanceNumber"><c>AtfieldInstanceNumber</c></see> record and returns true if successful.
        /// </summary>
        /// <param name="fieldId"><see cref="AtfieldInstanceNumber.OFieldId"><c>OFieldId</c></see> of the instance.</param>
        /// <param name="workItemId"><see cref="AtfieldInstanceNumber.OWorkItemId"><c>OWorkItemId</c></see> of the instance.</param>
        /// <param name="newValue"><see cref="AtfieldInstanceNumber.ONumber"><c>ONumber</c></see> of the instance.</param>
        /// <remarks>
        /// Both <see cref="AtfieldInstanceDate.OFieldId"><c>OFieldId</c></see> and <see cref="AtfieldInstanceDate.OWorkItemId"><c>OWorkItemId</c></see> are used to uniqualify the record,
        /// therefore they are required parameters.
        /// </remarks>
        /// <returns>A boolean denoting that the operation has been successful</returns>
        Task<bool> UpdateOrInsertValueAsync(int fieldId, int workItemId, decimal newValue);
    }
}
