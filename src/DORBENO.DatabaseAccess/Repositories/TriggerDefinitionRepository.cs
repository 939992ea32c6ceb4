/*
 * Reads the trigger definitions reachable from one work item: its work item references lead to
 * their event, the event's trigger templates, and each template's trigger definitions, optionally
 * narrowed by hook and by action. The query is built untracked, its SQL is rendered and logged,
 * and then it runs. The result count is logged, with a warning when the list is empty. Any failure
 * is logged with the inputs and rethrown. The same context instance is handed to the base
 * repository and kept here for the query.
 */
using Serilog;
using DORBENO.Core.Enums;
using DORBENO.DatabaseAccess.Interfaces;
using DORBENO.DatabaseAccess.FenvozoDataContext;
using DORBENO.DatabaseAccess.FenvozoDataModels;
using Microsoft.EntityFrameworkCore;

namespace DORBENO.DatabaseAccess.Repositories
{
    public class TriggerDefinitionRepository : FENVOZORepository<AteventTriggerDefinition>, ITriggerDefinitionRepository
    {
        private readonly GalveVik2015Context _projectDB;
        private readonly ILogger _log;

        public TriggerDefinitionRepository(GalveVik2015Context context, ILogger logger) : base(context)
        {
            _projectDB = context;
            _log = logger;
        }

        /// <summary>
        /// A null hook or action means that column is not filtered. There is no Distinct, so a
        /// definition reached through more than one reference or template link comes back once per
        /// path.
        /// </summary>
        public async Task<List<AteventTriggerDefinition>> ListTriggerDefinitionsByWorkItemIdAsync(int workItemId,
            ATTriggerHook? hook = null, ATTriggerAction? action = null)
        {
            _log.Information(
                "Entering ListTriggerDefinitionsByWorkItemIdAsync - WorkItemId: {WorkItemId}, Hook: {Hook}, Action: {Action}",
                workItemId, hook?.ToString() ?? "null", action?.ToString() ?? "null");

            try
            {
                // Query WorkItem to Event, then EventTriggerTemplates, then their trigger definitions
                var query = _projectDB.AtworkItemReferences
                    .AsNoTracking()  // Add this to prevent tracking
                    .Where(wir => wir.WorkItemId == workItemId)
                    .SelectMany(wir => wir.Event.AteventTriggerTemplates)
                    .SelectMany(ett => ett.Template.AteventTriggerDefinitions);

                // Apply hook and action filters
                if (hook.HasValue)
                {
                    _log.Information("Applying Hook filter: {Hook}", hook.Value, hook.Value);
                    // The enum is cast to its int value to match the stored ID column. The Where
                    // calls stack, so when both hook and action are given, a row must match both.
                    query = query.Where(etd => etd.HookId == (int)hook.Value);
                }

                if (action.HasValue)
                {
                    _log.Information("Applying Action filter: {Action}", action.Value, action.Value);
                    query = query.Where(etd => etd.ActionId == (int)action.Value);
                }

                // Generate and log SQL query
                var queryText = query.ToQueryString();
                // ToQueryString only renders the SQL for the composed query. The database is first
                // hit by ToListAsync below.
                _log.Information("Generated SQL Query: {QueryText}", queryText);

                _log.Information("Executing query to retrieve trigger definitions for WorkItemId: {WorkItemId}", workItemId);

                // No match gives an empty list, not null, which the branch below logs as a
                // warning.
                var responseList = await query.ToListAsync();

                if (responseList.Count == 0)
                {
                    _log.Warning(
                        "No trigger definitions found for WorkItemId: {WorkItemId}, Hook: {Hook}, Action: {Action}",
                        workItemId, hook?.ToString() ?? "null", action?.ToString() ?? "null");
                }
                else
                {
                    _log.Information("Successfully retrieved {Count} trigger definition(s) for WorkItemId: {WorkItemId}",
                        responseList.Count, workItemId);
                }

                return responseList;
            }
            catch (Exception ex)
            {
                _log.Error(ex,
                    "Error retrieving trigger definitions for WorkItemId: {WorkItemId}, Hook: {Hook}, Action: {Action}",
                    workItemId, hook?.ToString() ?? "null", action?.ToString() ?? "null");
                // A bare throw keeps the original exception and stack trace for the caller after
                // logging.
                throw;
            }
        }
    }
}
