/*
 * Lists the queues of one process that a user may use. It joins the user to rights on the user's
 * parent records and keeps queues whose ObjectId matches a right of type Queue with AllowRights
 * UseQueue. The rights subquery and the queue query combine into one SQL statement, whose text is
 * logged before it runs. Results come back sorted by queue name as Atqueue objects with only a few
 * fields set and a Process holding just its id and name.
 */
using DORBENO.Core.Enums;
using DORBENO.Core.Models.Request;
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
    public class QueueRepository : FENVOZORepository<Atqueue>, IQueueRepository
    {
        private GalveVik2015Context _fenvozoDataContext;
        private ILogger _logger;

        public QueueRepository(GalveVik2015Context context, ILogger logger) : base(context)
        {
            _fenvozoDataContext = context;
            _logger = logger;
        }

        /// <summary>
        /// Retrieves the list of queues that the user is allowed to view.
        /// </summary>
        /// <param name="request">The request object containing parameters for filtering resources that are allowed for reading by the current user.</param>
        /// <returns>The list of allowed queues matching the given criteria.</returns>
        public async Task<IReadOnlyCollection<Atqueue>> GetAllowedQueues(ListQueuesRequest request)
        {
            _logger.Information("Starting GetAllowedQueues for User {UserName} and ProcessId {ProcessId}", request.UserName, request.ProcessId);

            // The user name is compared without lower-casing here, and Distinct removes GUIDs
            // granted through several parents.
            var allowedQueuesGuids = (from user in _fenvozoDataContext.Atusers.AsNoTracking()
                                      from right in user.Parents.SelectMany(parent => parent.Atrights)
                                      where user.UserName == request.UserName && right.ObjectType == (int)ObjectType.Queue && right.AllowRights == (int)ATRightAllowRight.UseQueue
                                      select right.ObjectGuid).Distinct();

            // Filters by numeric ProcessId as well as the allowed GUIDs, so a queue the user may
            // use but that belongs to another process is left out.
            var query = (from queue in _fenvozoDataContext.Atqueues.AsNoTracking().Include(e => e.Process)
                         where allowedQueuesGuids.Contains(queue.ObjectId) && queue.ProcessId == request.ProcessId
                         orderby queue.Queue
                         select new Atqueue
                         {
                             // Only Id, Queue, Alias, ObjectId and Signable are copied; other
                             // Atqueue properties keep their defaults.
                             Id = queue.Id,
                             Queue = queue.Queue,
                             Alias = queue.Alias,
                             ObjectId = queue.ObjectId,
                             Signable = queue.Signable,
                             Process = new AtprocessDefinition
                             {
                                 ProcessId = queue.Process.ProcessId,
                                 ProcessName = queue.Process.ProcessName
                             }
                         });

            // Log the generated SQL query
            _logger.Information("Generated SQL query: {Query}", query.ToQueryString());

            var queueList = await query.ToListAsync();

            _logger.Information("Successfully retrieved {QueueCount} queues for User {UserName}", queueList.Count, request.UserName);
            // An empty read-only list comes back when the user or process has no matching queues.
            return queueList.AsReadOnly();
        }
    }
}
