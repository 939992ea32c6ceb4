using DORBENO.Core.Models.Processing;
using System.Threading.Tasks;

namespace DORBENO.Core.EventTrigger;

/// <summary>
/// Interface for trigger processing services that execute trigger actions.
/// </summary>
public interface ITriggerProcessor
{
    /// <summary>
    /// Processes a single trigger action for a specific trigger and workitem.
    /// </summary>
    /// <param name="triggerAction">the kind of action being performed.</param>
    /// <param name="workItemId">The id of the workitem.</param>
    /// <returns>Task indicating the success of processing.</returns>
    Task<bool> ProcessTrigger(string triggerAction, int workItemId);
}
