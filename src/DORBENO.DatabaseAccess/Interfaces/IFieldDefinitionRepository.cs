using System.Threading.Tasks;
using System.Collections.Generic;
using DORBENO.DatabaseAccess.FenvozoDataModels;
using DORBENO.Core.Models.Request;

namespace DORBENO.DatabaseAccess.Interfaces
{
    public interface IFieldDefinitionRepository : IIWSRepository<AtfieldDefinition>
    {
        /// <summary>
        /// Returns a list of field definitions with their instances based on workItemReferenceId.
        /// </summary>
        /// <param name="workItemReferenceId">WorkItem id.</param>
        /// <param name="userName"> User who has requested the list. Influences which CustomFolders are returend</param>
        /// <returns>
        /// A <see cref="List{AtfieldDefinition}"/> where each record is an <see cref="AtfieldDefinition"/> entity
        /// containing the definition details and its associated instance data for the specified work item and user.
        /// </returns>
        Task<List<AtfieldDefinition>> ListFieldDefinitionsAndInstancesByWorkItemReferenceIdAsync(int workItemReferenceId, string userName);

        /// <summary>
        /// Batch form of the lookup above: several work items, but only one queue. userName still
        /// affects the result.
        /// </summary>
        Task<List<AtfieldDefinition>> ListFieldDefinitionsAndInstancesByWorkItemIdAndQueueIdAsync(int[] workItemIds, int queueId, string userName);

        /// <summary>
        /// Each list holds changes of one value kind only. All four lists apply to the same
        /// workItemId, and the call returns an int.
        /// </summary>
        Task<int> UpdateFieldListOfValues(List<UpdateFolderFieldValueRequest> dateFields,
                         List<UpdateFolderFieldValueRequest> numberFields,
                         List<UpdateFolderFieldValueRequest> stringFields,
                         List<UpdateFolderFieldValueRequest> optionFields,
                         int workItemId);

        /// <summary>
        /// Options come from running the given SQL text here, and from a field id in the next
        /// method.
        /// </summary>
        Task<List<string>> ListFieldOptionsByInitialValueSqlAsync(string initialValueSql);

        Task<List<string>> ListFieldOptionsByFieldIdAsync(int fieldId);
    }
}
