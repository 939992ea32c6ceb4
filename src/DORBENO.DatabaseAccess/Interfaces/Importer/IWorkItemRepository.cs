/*
 * Declares inserting a work item from a request plus a creator name.
 */
using DORBENO.Core.Models.Request;

namespace DORBENO.DatabaseAccess.Interfaces.Importer;

public interface IWorkItemRepository
{
    Task InsertWorkItemAsync(CreateWorkItemRequest request, string createdBy);
}
