using System.Collections.Generic;
using System.Threading.Tasks;
using DORBENO.Core.Enums;
using DORBENO.DatabaseAccess.FenvozoDataModels;
using DORBENO.Core.Models;

namespace DORBENO.DatabaseAccess.Interfaces;

/// <summary>
/// Defines a repository for managing and retrieving TriggerDefinitions data.
/// </summary>
public interface ITriggerDefinitionRepository : IIWSRepository<AteventTriggerDefinition>
{
    /// <summary>
    /// Retrieves a list of trigger definitions for a specified work item.
    /// Can optionally filter by hook and action.
    /// </summary>
    /// <param name="workItemId">The ID of the work item, in which the database operation happened.</param>
    /// <param name="hook">Optional. The hook type to filter the trigger definitions.</param>
    /// <param name="action">Optional. The action type to filter the trigger definitions.</param>
    /// <returns>
    /// A list of filtered <see cref="AteventTriggerDefinition"/> objects for the given workItemReferenceId, hook, and action.
    /// </returns>
    /// <remarks>
    /// This method returns only <see cref="AteventTriggerDefinition"/> from FENVOZO Process by beloning to the same Process/Version of
    /// the WorkItem that lies in the queue with ID = <paramref name="workItemId"/>.
    /// </remarks>
    Task<List<AteventTriggerDefinition>> ListTriggerDefinitionsByWorkItemIdAsync(int workItemId, 
        ATTriggerHook? hook = null, ATTriggerAction? action = null);
}
