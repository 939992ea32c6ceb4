/*
 * Creates work items by passing the request and the creating user's name straight to the
 * repository, logging start and success inside a "WorkItemService" log context. Any repository
 * exception is logged with the work item name and rethrown unchanged, so the caller decides how to
 * report it.
 */
using DORBENO.Importer.Abstractions.Services;
using DORBENO.DatabaseAccess.Interfaces.Importer;
using DORBENO.Core.Models.Request;
using Serilog;

namespace DORBENO.Services.ImporterService
{
    public class WorkItemService : IWorkItemService
    {
        private readonly IWorkItemRepository _workItemRepository;
        private readonly ILogger _logService;

        public WorkItemService(IWorkItemRepository workItemRepository, ILogger logService)
        {
            _workItemRepository = workItemRepository;
            _logService = logService;
        }

        public async Task CreateWorkItem(CreateWorkItemRequest workItemRequest, string createdBy)
        {
            // A null request fails at once, before any logging or database work. createdBy is
            // passed on without a check.
            if (workItemRequest == null)
                throw new ArgumentNullException(nameof(workItemRequest));

            try
            {
                using (Serilog.Context.LogContext.PushProperty("LogContext", "WorkItemService"))
                {
                    _logService.Information("Creating work item: {WorkItemName}", workItemRequest.WorkItemName);
                    await _workItemRepository.InsertWorkItemAsync(workItemRequest, createdBy);
                    _logService.Information("Successfully created work item: {WorkItemName}", workItemRequest.WorkItemName);
                }
            }
            catch (Exception ex)
            {
                // The using block has already been disposed when this runs, so the error entry
                // lacks the LogContext property that the start and success messages carry.
                LogCreationError(workItemRequest.WorkItemName, ex);
                throw;
            }
        }

        private void LogCreationError(string workItemName, Exception ex)
        {
            _logService.Error(ex, "Failed to create work item: {WorkItemName}", workItemName);
        }
    }
}
