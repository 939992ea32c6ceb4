/*
 * Reads and updates process definitions through the shared EF Core context, deciding what a user
 * may use from rights attached to the user's parent records. GetAllowedProcesses and
 * ListProcessesAllowedRights both join a user to rights through Parents, then match each right's
 * ObjectGuid against a process's ObjectId, so rights reach a process through its GUID rather than
 * its numeric ProcessId. The read methods log the SQL they generate before running it, and they
 * return empty results rather than null when nothing matches. UpdateProcessDefaultTemplate is the
 * only method that calls SaveChangesAsync.
 */
using DORBENO.Core.Enums;
using DORBENO.Core.Models.Request;
using DORBENO.Core.Models.Request.Process;
using DORBENO.DatabaseAccess.Interfaces;
using DORBENO.DatabaseAccess.FenvozoDataContext;
using DORBENO.DatabaseAccess.FenvozoDataModels;
using Microsoft.EntityFrameworkCore;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DORBENO.DatabaseAccess.Repositories
{
    /// <summary>
    /// Repository for accessing and managing process data in the database.
    /// </summary>
    public class ProcessRepository : FENVOZORepository<AtprocessDefinition>, IProcessRepository
    {
        /// <summary>
        /// Same context instance passed to the base repository, kept here so the methods can query
        /// other sets such as Atusers and AtdocumentCabinets, not just process definitions.
        /// </summary>
        private GalveVik2015Context _fenvozoDataContext;
        private ILogger _logger;

        public ProcessRepository(GalveVik2015Context context, ILogger logger) : base(context)
        {
            _fenvozoDataContext = context;
            _logger = logger;
        }

        /// <summary>
        /// Retrieves the list of processes that the current user is allowed to view, and filters
        /// the list based on the specified search criteria.
        /// </summary>
        /// <param name="userName">The name of the current user.</param>
        /// <param name="latestVersionOnly">Whether to include only the latest process version.</param>
        /// <returns>The list of processes that the user is allowed to see.</returns>
        public async Task<IReadOnlyCollection<AtprocessDefinition>> GetAllowedProcesses(string userName, bool latestVersionOnly = false)
        {
            _logger.Information("Starting GetAllowedProcesses for User {UserName}", userName);

            // Subquery of the GUIDs the user may use as processes: every right on every parent of
            // the user with ObjectType Process and AllowRights exactly UseProcess. Both user names
            // are lower-cased, so the match ignores case. Distinct keeps one GUID when several
            // parents grant the same right. Nothing runs yet; this is composed into the next
            // query.
            IQueryable<Guid> allowedProcessGuids =
                (from user in _fenvozoDataContext.Atusers.AsNoTracking()
                 from right in user.Parents.SelectMany(parent => parent.Atrights)
                 where user.UserName.ToLower() == userName.ToLower()
                     && right.ObjectType == (int)ObjectType.Process
                     && right.AllowRights == (int)ATRightAllowRight.UseProcess
                 select right.ObjectGuid)
                .Distinct();

            // Keeps active processes of the Typical type whose ObjectId is among the allowed
            // GUIDs; every version of a process name passes unless the next step trims them.
            IQueryable<AtprocessDefinition> processes =
                from process in _fenvozoDataContext.AtprocessDefinitions.AsNoTracking()
                where allowedProcessGuids.Contains(process.ObjectId)
                    && process.Status == (int)ProcessStatus.Active
                    && process.ProcessType == (int)ProcessType.Typical
                select process;

            // Groups by ProcessName and keeps the row with the highest ProcessVersion in each
            // group, so A at versions 1 and 3 plus B at version 2 reduce to A v3 and B v2. If two
            // rows share a name and top version, First picks one of them.
            if (latestVersionOnly)
            {
                processes =
                    from process in processes
                    group process by process.ProcessName into @group
                    select @group.OrderByDescending(process => process.ProcessVersion).First();
            }

            // Log the generated SQL query
            string query = processes.ToQueryString();
            _logger.Information("Generated SQL query: {Query}", query);

            // The query runs only here. Rows are sorted newest version first, then by name, then
            // by group id, so rows with different names interleave by version.
            var queryResult =
                await processes.OrderByDescending(process => process.ProcessVersion)
                                 .ThenBy(process => process.ProcessName)
                                 .ThenBy(process => process.ProcessGroupId)
                                 .ToListAsync();

            _logger.Information("Successfully retrieved {ProcessCount} processes for User {UserName}", queryResult.Count, userName);
            // An empty read-only list comes back when the user has no matching rights or no
            // process passes the filters.
            return queryResult.AsReadOnly();
        }

        /// <summary>
        /// Gets the list of rights for the specified process that are allowed for the current
        /// user, taking privilege inheritance into account.
        /// </summary>
        /// <param name="request">The ListProcessAllowedRights request.</param>
        /// <returns>The list of rights for the specified process that is allowed for the user.</returns>
        public async Task<ATRightAllowRight[]> ListProcessesAllowedRights(ListProcessAllowedRights request)
        {
            _logger.Information("Starting ListProcessesAllowedRights for ProcessId {ProcessId} and UserName {UserName}", request.ProcessId, request.UserName);

            // Turns the numeric ProcessId into the process's ObjectId GUID, because rights point
            // at processes by GUID. FirstOrDefaultAsync yields Guid.Empty when no row matches, and
            // the next check treats that as not found.
            Guid processGuid = await _fenvozoDataContext.AtprocessDefinitions.AsNoTracking()
                .Where(process => process.ProcessId == request.ProcessId)
                .Select(process => process.ObjectId)
                .FirstOrDefaultAsync();

            if (processGuid == default)
            {
                _logger.Warning("No process found for ProcessId {ProcessId}", request.ProcessId);
                return Array.Empty<ATRightAllowRight>();
            }

            _logger.Information("Found process GUID: {ProcessGuid} for ProcessId {ProcessId}", processGuid, request.ProcessId);

            // Collects AllowRights values from rights on the user's parents that point at this
            // process GUID, whatever their ObjectType. Unlike GetAllowedProcesses, the user name
            // is compared without ToLower. An unknown user yields no rows.
            var query =
                    from user in _fenvozoDataContext.Atusers
                    where user.UserName == request.UserName
                    from parent in user.Parents
                    from right in parent.Atrights
                    where right.ObjectGuid == processGuid
                    select right.AllowRights;

            // Distinct so a right granted through several parents appears once.
            var userRights = query.Distinct();

            _logger.Information("Generated SQL query for user rights: {Query}", userRights.ToQueryString());

            var rightsArray = await userRights.ToArrayAsync();

            _logger.Information("Successfully retrieved {RightsCount} rights for ProcessId {ProcessId} and UserName {UserName}", rightsArray.Length, request.ProcessId, request.UserName);

            // Each stored integer is cast to the enum; C# does not check the value, so numbers
            // with no named member pass through unchanged.
            return rightsArray.Select(right => (ATRightAllowRight)right).ToArray();
        }

        /// <summary>
        /// Retrieve allowed process templates for a specific process, including default template information and allowed templates.
        /// </summary>
        /// <param name="listProcessAllowedTemplatesRequest">The request object containing the parameters for listing allowed process templates.</param>
        /// <returns>An instance of <see cref="AtprocessDefinition"/> containing the default template type ID and a list of allowed templates.</returns>
        public async Task<AtprocessDefinition> ListProcessesAllowedTemplates(ListProcessAllowedTemplatesRequest listProcessAllowedTemplatesRequest)
        {
            _logger.Information("Starting ListProcessesAllowedTemplates for ProcessId {ProcessId}", listProcessAllowedTemplatesRequest.ProcessId);
            // Looks up by numeric ProcessId and projects a new definition holding only ProcessId,
            // ProcessName, DefaultDocTemplate and the template rights whose AllowRights equals
            // ProcessUseTemplate. Each right carries only its template object id and a cabinet
            // with CabinetId and CabinetName.
            var query = _fenvozoDataContext.AtprocessDefinitions.Where(process => process.ProcessId == listProcessAllowedTemplatesRequest.ProcessId)
                     .Include(process => process.DefaultDocTemplateNavigation)
                     .Include(process => process.AtprocessDocumentTemplateRights.Where(right => right.AllowRights == (int)ATRightAllowRight.ProcessUseTemplate))
                     .ThenInclude(right => right.DocumentTemplateObject)
                     .Select(process => new AtprocessDefinition
                     {
                         ProcessId = process.ProcessId,
                         ProcessName = process.ProcessName,
                         DefaultDocTemplate = process.DefaultDocTemplate,
                         AtprocessDocumentTemplateRights = process.AtprocessDocumentTemplateRights
                             .Where(right => right.AllowRights == (int)ATRightAllowRight.ProcessUseTemplate)
                             .Select(right => new AtprocessDocumentTemplateRight
                             {
                                 DocumentTemplateObjectid = right.DocumentTemplateObjectid,
                                 DocumentTemplateObject = new AtdocumentCabinet
                                 {
                                     CabinetId = right.DocumentTemplateObject.CabinetId,
                                     CabinetName = right.DocumentTemplateObject.CabinetName
                                 }
                             })
                             .ToList()
                     });

            // Log the generated SQL query
            _logger.Information("Generated SQL query: {Query}", query.ToQueryString());

            AtprocessDefinition? processDefinition = await query.FirstOrDefaultAsync();

            if (processDefinition == null)
            {
                _logger.Warning("No process found for ProcessId {ProcessId}", listProcessAllowedTemplatesRequest.ProcessId);
            }
            else
            {
                _logger.Information("Successfully retrieved process details for ProcessId {ProcessId}", listProcessAllowedTemplatesRequest.ProcessId);
            }
            // An unknown ProcessId yields a new, empty definition instead of null, so callers
            // receive default values and an empty template list.
            processDefinition ??= new AtprocessDefinition();
            return processDefinition;
        }

        /// <summary>
        /// Sets a process's default document template to a cabinet's CabinetId. The process is
        /// found by comparing request.ProcessId with ObjectId, and the cabinet by comparing
        /// DocumentTemplateTypeId with the cabinet's ObjectId. Returns the row count from
        /// SaveChangesAsync, or 0 when either lookup fails.
        /// </summary>
        public async Task<int> UpdateProcessDefaultTemplate(UpdateProcessDefaultTemplateRequest request)
        {
            _logger.Information("Starting UpdateProcessDefaultTemplate for ProcessId {ProcessId}", request.ProcessId);

            // Loaded with tracking, so the assignment below is detected and written by
            // SaveChangesAsync.
            var process = _fenvozoDataContext.AtprocessDefinitions.FirstOrDefault(p => p.ObjectId == request.ProcessId);
            if (process == null)
            {
                _logger.Warning("Process with ProcessId {ProcessId} not found", request.ProcessId);
                return 0;
            }

            var documentTemplate = _fenvozoDataContext.AtdocumentCabinets.FirstOrDefault(t => t.ObjectId == request.DocumentTemplateTypeId);
            if (documentTemplate == null)
            {
                _logger.Warning("Document template with DocumentTemplateTypeId {DocumentTemplateTypeId} not found", request.DocumentTemplateTypeId);
                return 0;
            }

            process.DefaultDocTemplate = documentTemplate.CabinetId;
            // If DefaultDocTemplate already held that CabinetId, change tracking sees no
            // modification and 0 may come back even though both records exist.
            var updateProcessResult = await _fenvozoDataContext.SaveChangesAsync();

            _logger.Information("Successfully updated DefaultDocTemplate for ProcessId {ProcessId} to {DefaultDocTemplate}", request.ProcessId, documentTemplate.CabinetId);
            return updateProcessResult;
        }
    }
}
