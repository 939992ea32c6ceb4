/*
 * Creates a work item from a request and a createdBy string.
 */
using DORBENO.Core.Models.Request;

namespace DORBENO.Importer.Abstractions.Services;

public interface IWorkItemService
{
    Task CreateWorkItem(CreateWorkItemRequest workItemRequest, string createdBy);
}
