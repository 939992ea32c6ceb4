using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using DORBENO.Core.Enums;
using DORBENO.Core.Models.Processing;
using DORBENO.DatabaseAccess.FenvozoDataModels;
using DORBENO.Core.Models.Request;
using DocumentInputModel = DORBENO.Core.Models.Processing.DocumentInputModel;

namespace DORBENO.DatabaseAccess.Interfaces
{
    /// <summary>
    /// Repository for AtworkItemReference. Work items are addressed both by work item ID and by
    /// work item reference ID, so check which one each member takes.
    /// </summary>
    public interface IWorkItemReferenceRepository : IIWSRepository<AtworkItemReference>
    {
        /// <summary>
        /// Retrieves inbox work items for the specified user.
        /// </summary>
        Task<List<AtworkItemReference>> GetInboxWorkItems(BaseRequest baseRequest);

        /// <summary>
        /// Retrieves work items for the specified user.
        /// </summary>
        Task<List<AtworkItemReference>> GetAllowedWorkItems(WorkItemByQueueRequest listWorkItemsByQueueRequest);

        /// <summary>
        /// Processes a create work item request by first creating the work item,
        /// and then creating the document if specified in the request.
        /// </summary>
        /// <param name="createWorkItemRequest">The request object containing the work item creation and optional document creation data.</param>
        /// <param name="userName">The user name of the user creating the work item.</param>
        /// <returns>
        /// A task representing the asynchronous operation, containing an <see cref="AtworkItemReference"/> object representing the created work item.
        /// </returns>
        /// <remarks>
        /// This method first calls <see cref="CreateWorkItemAsync"/>.
        /// If a document creation request is specified in the request, it will be created after the work item has been successfully created.
        /// </remarks>
        Task<AtworkItemReference> CreateWorkItemAsync(CreateWorkItemRequest createWorkItemRequest, string userName);

        /// <summary>
        /// Processes clone work item request.
        /// </summary>
        /// <param name="cloneWorkItemRequest">The request object containing the clone information.</param>
        /// <param name="originalWorkItemReference">Work item previously retrieved from the database.</param>
        /// <param name="userName">The user name of the user creating the work item clone.</param>
        /// <returns>
        /// A task representing the asynchronous operation, containing an <see cref="AtworkItemReference"/> object representing the cloned work item.
        /// </returns>
        /// <remarks>
        /// This method first calls <see cref="CreateWorkItemAsync"/>.
        /// If a document creation request is specified in the request, it will be created after the work item has been successfully created.
        /// </remarks>
        Task<AtworkItemReference> CloneWorkItemAsync(CloneWorkItemRequest cloneWorkItemRequest, string userName, AtworkItemReference originalWorkItemReference);

        /// <summary>
        /// Unlocking is keyed by work item reference ID and takes no user name.
        /// </summary>
        Task<string> UnlockWorkItem(int workItemReferenceId);

        /// <summary>
        /// Locking is keyed by work item ID and takes the user name. Unlocking, by contrast, takes
        /// neither.
        /// </summary>
        Task<string> LockWorkItem(int workItemId, string userName);

        /// <summary>
        /// This overload takes the acting user's name. The ForwardWorkItemServerRequest overload
        /// takes no user name.
        /// </summary>
        Task<AtworkItemReference> ForwardWorkItemAsync(ForwardWorkItemRequest forwardWorkItemRequest, string userName);

        /// <summary>
        /// Processes a forward inbox work item request by first creating the inbox work item,
        /// and then creating the document if specified in the request.
        /// </summary>
        /// <param name="forwardWorkItemRequest">The request object containing the inbox work item creation and optional document creation data.</param>
        /// <returns>
        /// A task representing the asynchronous operation, containing an <see cref="AtworkItemReference"/> object representing the created work item.
        /// </returns>
        /// <remarks>
        /// This method first calls <see cref="CreateWorkItemAsync"/>.
        /// If a document creation request is specified in the request, it will be created after the work item has been successfully created.
        /// </remarks>
        Task<AtworkItemReference> ForwardWorkItemAsync(ForwardWorkItemServerRequest forwardWorkItemRequest);

        /// <summary>
        /// Forwards every work item in the list using one action string and one user name, and
        /// returns a list of work item references.
        /// </summary>
        Task<List<AtworkItemReference>> ForwardWorkItemListAsync(List<AtworkItemReference> atworkItems, string action, string userName);

        /// <summary>
        /// This check and the next one take the same parameter types, so they are easy to call with
        /// the wrong ID. Use the method whose name matches the ID you hold.
        /// </summary>
        Task<bool> IsLockedForUserByWorkItemId(int workItemReferenceId, string userName);

        /// <summary>
        /// This overload is keyed by work item reference ID. Use the previous method when you hold
        /// a work item ID.
        /// </summary>
        Task<bool> IsLockedForUserByWorkItemReferenceId(int workItemReferenceId, string userName);

        /// <summary>Updates the event ID for a specified work item reference.</summary>
        /// <param name="workItemId">The ID of the work item reference to update.</param>
        /// <param name="eventType">The type of the event begin requested</param>
        /// <param name="processId">The id if the process the queue  is assigned to</param>
        /// <returns>
        /// True, indicating that the operation was successful.
        /// </returns>
        Task<bool> UpdateEventId(int workItemId, ATEventType eventType, int processId);

        /// <summary>Updates the event ID for a specified work item reference.</summary>
        /// <param name="workItemId"> The id of the work item reference to update.</param>
        /// <param name="eventId"> The event ID to set.</param>
        Task<bool> UpdateEventId(int workItemId, int eventId);

        /// <summary>
        /// Deletes work items and all dependent records for the supplied work item IDs.
        /// </summary>
        /// <param name="workItemIds">Work item IDs from AtworkItemReference.WorkItemId.</param>
        /// <param name="ct">Cancellation token.</param>
        /// <returns>Number of work item entities attempted/deleted from ATWorkItem.</returns>
        Task<int> DeleteWorkItemsAsync(IEnumerable<int> workItemIds, CancellationToken ct = default);
    }
}
