/*
 * Handles a move-to-process trigger. The JSON action's ProcessId is written to the work item
 * through the same repository method as the event move, but in its three-argument form tagged with
 * the Queue event type, and the repository's result is returned.
 */
using DORBENO.Core.Enums;
using DORBENO.Core.EventTrigger;
using DORBENO.Core.Models.TriggerAction;
using DORBENO.DatabaseAccess.Interfaces;
using Newtonsoft.Json;

namespace DORBENO.Services.EventTrigger
{
    public class MoveToProcessTriggerProcessor : ITriggerProcessor
    {
        private IWorkItemReferenceRepository _workItemReferenceRepository;

        public MoveToProcessTriggerProcessor(IWorkItemReferenceRepository workItemReferenceRepository)
        {
            _workItemReferenceRepository = workItemReferenceRepository;
        }

        public async Task<bool> ProcessTrigger(string triggerAction, int workItemId)
        {
            var action = JsonConvert.DeserializeObject<MoveToProcessTriggerAction>(triggerAction);
            return await _workItemReferenceRepository.UpdateEventId(workItemId, ATEventType.Queue, action.ProcessId);
        }
    }
}
