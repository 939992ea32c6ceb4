using DORBENO.Core.Models.Processing;
using System.Threading.Tasks;

namespace DORBENO.Core;

/// <summary>
/// Interface for event processing services that handle workflow events.
/// </summary>
public interface IEventProcessor
{
    /// <summary>
    /// Processes an event based on its type and triggers any associated triggers.
    /// </summary>
    /// <param name="eventData">The event model containing all event information.</param>
    /// <param name="processId">the process Id used by the event.</param>
    /// <returns>Task containing the processing result.</returns>
    Task<bool> ProcessEventAsync(EventModel eventData, int processId);
}
