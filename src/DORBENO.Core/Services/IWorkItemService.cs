/*
 * Lists, creates, clones, forwards, renames and deletes work items, and locks them for a user.
 * Lock, unlock, rename and the lock check address a work item by reference id, while delete takes
 * work item ids.
 */
using DORBENO.Core.DTO;
using DORBENO.Core.Models;
using DORBENO.Core.Models.Request;

namespace DORBENO.Core.Services;

public interface IWorkItemService
{
    Task<CodeResponse<List<WorkItemListItemDTO>>> ListWorkItems(WorkItemByQueueRequest workItemByQueueRequest);
    /// <summary>
    /// An overload chosen by the request type: a BaseRequest returns inbox items instead of queue
    /// items.
    /// </summary>
    Task<CodeResponse<List<WorkItemInboxListItemDto>>> ListWorkItems(BaseRequest request);
    Task<Response<WorkItemListItemDTO>> CreateWorkItemAsync(CreateWorkItemRequest createWorkItemRequest, string userName);
    Task<CodeResponse<WorkItemListItemDTO>> CloneWorkItemAsync(CloneWorkItemRequest cloneWorkItemRequest, string userName);
    /// <summary>
    /// Lock takes the user name, but unlock takes only the reference id.
    /// </summary>
    Task<Response<string>> LockWorkItemAsync(int workItemReferenceId, string userName);
    Task<Response<string>> UnlockWorkItemAsync(int workItemReferenceId);
    Task<CodeResponse<WorkItemListItemDTO>> ForwardWorkItemAsync(ForwardWorkItemRequest forwardWorkItemRequest, string userName);
    /// <summary>
    /// Checks whether the reference is locked for the given user name.
    /// </summary>
    Task<bool> IsLockedForUserByWorkItemReferenceId(int workItemReferenceId, string userName);
    /// <summary>
    /// The new name comes first and the reference id second, unlike the other methods here.
    /// </summary>
    Task<Response<string>> RenameWorkItemAsync(string newName, int workitemRefId);
    /// <summary>
    /// Takes several work item ids at once; without a token the call cannot be cancelled.
    /// </summary>
    Task<Response<string>> DeleteWorkItemsAsync(IEnumerable<int> workItemIds, CancellationToken ct = default);
}
