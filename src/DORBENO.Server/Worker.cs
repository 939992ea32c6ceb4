/*
 * Runs as a hosted background service that polls a SQL Server database for work items routed to
 * this agent's host name and moves them through their process events. Each pass of the loop first
 * handles new work items, then forwarded ones, then pending references whose expiration has
 * passed, and then waits five seconds. For each work item it writes a tracking record, runs the
 * trigger actions defined for the event's hooks, and hands the item to the event processor
 * registered for its event type, recording failures in ATErrors. The agent's ATServer row is set
 * to Running before polling starts and to Stopped on shutdown. Every database step opens its own
 * short-lived connection from the one configured connection string, so no connection or
 * transaction spans two steps.
 */
using DORBENO.Core;
using DORBENO.Core.Enums;
using DORBENO.Core.Helpers;
using DORBENO.Core.Models;
using DORBENO.Core.Models.Processing;
using DORBENO.Server.Configuration;
using DORBENO.Server.DataAccess;
using DORBENO.Server.Helpers.TriggerProcessors;
using DORBENO.Server.Models.TriggerActionModels;
using DORBENO.Server.Models.Tracking;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using Serilog;
using System.Data;
using System.Text.RegularExpressions;

namespace DORBENO.Server
{
    /// <summary>
    /// Keeps no mutable state between passes: everything a pass needs is read back from the
    /// database, so a restart resumes from whatever the tables hold.
    /// </summary>
    public class Worker : BackgroundService
    {
        /// <summary>
        /// Serilog logger; calls pass message templates whose named placeholders are filled in
        /// order from the trailing arguments.
        /// </summary>
        private readonly Serilog.ILogger _logger;
        private readonly IConfiguration _configuration;
        /// <summary>
        /// Bound from options. HostName ties this agent both to its ATServer status row and to the
        /// ed.server filter of every polling query, and ProcessLimit caps each polling query
        /// through TOP.
        /// </summary>
        private readonly ProcessAgent _agentConfig;
        /// <summary>
        /// Root provider. Services are resolved from a new async scope for each use, so scoped
        /// services such as IMessageProcessor and the event processors are disposed after each
        /// call.
        /// </summary>
        private readonly IServiceProvider _serviceProvider;
        /// <summary>
        /// Starts empty, but the constructor either replaces it or throws, so later code can rely
        /// on it being set.
        /// </summary>
        private readonly string _connectionString = string.Empty;

        /// <summary>
        /// A null dependency or a missing connection string throws here, so the host stops at
        /// startup instead of the loop failing on every pass.
        /// </summary>
        public Worker(Serilog.ILogger logger, IConfiguration configuration, IServiceProvider serviceProvider, IOptions<ProcessAgent> agentConfig)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _configuration = configuration ?? throw new ArgumentNullException(nameof(configuration));
            _serviceProvider = serviceProvider ?? throw new ArgumentNullException(nameof(serviceProvider));
            _agentConfig = agentConfig?.Value ?? throw new ArgumentNullException(nameof(agentConfig));
            // GetConnectionString returns null when the named entry is absent, and the ?? turns
            // that into an InvalidOperationException.
            _connectionString = _configuration.GetConnectionString("GalveVik") ?? throw new InvalidOperationException("Connection string 'GalveVik' not found.");
        }

        /// <summary>
        /// The stopping token is checked by the opening status update, the loop condition and the
        /// five-second delay. The processing methods get no token, so a stop request waits for the
        /// current pass to finish.
        /// </summary>
        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            await using (var connection = new SqlConnection(_connectionString))
            {
                // If opening the connection or the update throws here, the exception leaves
                // ExecuteAsync before the loop, and the Stopped update at the end is never
                // reached.
                await connection.OpenAsync(stoppingToken);
                // Updates every ATServer row with this host name; when no row matches, nothing
                // changes and no error is raised.
                await using var cmd = new SqlCommand("Update ATServer Set Status = @agentStatus Where HostName = @processAgent", connection);
                cmd.Parameters.AddWithValue("@processAgent", _agentConfig.HostName);
                cmd.Parameters.AddWithValue("@agentStatus", "Running");

                await cmd.ExecuteNonQueryAsync(stoppingToken);
            }

            while (!stoppingToken.IsCancellationRequested)
            {
                _logger.Information("Worker running at: {time}", DateTimeOffset.Now);

                // The three phases share one try, so an exception in an earlier phase skips the
                // later phases for this pass; they run again on the next pass.
                try
                {
                    // The boolean result is not checked, because failures are already logged
                    // inside the method.
                    await ProcessWorkItemsAsync(ServerRequest.NewWorkItem);

                    await ProcessWorkItemsAsync(ServerRequest.ForwardExistingWorkItem);

                    await ProcessPendingWorkItemsAsync();
                }
                catch (Exception ex)
                {
                    _logger.Error(ex, "Error while polling for work items: {ErrorMessage}", ex.Message);
                }

                try
                {
                    // The five seconds count from the end of a pass, so the real interval is the
                    // pass duration plus five seconds. When the token is cancelled, Task.Delay
                    // throws OperationCanceledException, which is caught below.
                    await Task.Delay(5000, stoppingToken); // Runs every 5 seconds.
                }
                catch (OperationCanceledException)
                {
                    // Breaking out, instead of letting the exception escape, lets the Stopped
                    // status update after the loop run.
                    break;
                }
            }

            await using (var connection = new SqlConnection(_connectionString))
            {
                // CancellationToken.None is required because stoppingToken is already cancelled at
                // this point and would make these calls throw at once.
                await connection.OpenAsync(CancellationToken.None);
                await using var cmd = new SqlCommand("Update ATServer Set Status = @agentStatus Where HostName = @processAgent", connection);                
                cmd.Parameters.AddWithValue("@processAgent", _agentConfig.HostName);
                cmd.Parameters.AddWithValue("@agentStatus", "Stopped");

                await cmd.ExecuteNonQueryAsync(CancellationToken.None);

                await connection.CloseAsync();
            }
        }

        /// <summary>
        /// Loads up to ProcessLimit work items for this host and request kind, moves new items onto
        /// the newest active version of their process, then processes the items one at a time.
        /// Returns true for an empty batch or when no item threw; an exception from one item
        /// returns false and leaves the rest of the batch untouched for this pass.
        /// </summary>
        private async Task<bool> ProcessWorkItemsAsync(ServerRequest serverRequest)
        {
            // ProcessLimit is interpolated into TOP as a number. There is no ORDER BY, so when
            // more rows are waiting than the limit allows, SQL Server decides which rows fill the
            // batch.
            var sqlStr = @$"SELECT TOP({_agentConfig.ProcessLimit}) wi.WorkItemId, wi.WorkItemName, wir.SourceUser, wir.QueueId, wir.SourceQueueId, wir.EventID, wir.LastAction, ed.EventTypeID, ed.EventName, ed.NextEventID, ed.ProcessID
                    FROM ATWorkItem wi
                    JOIN ATWorkItemReference wir ON wir.WorkItemId = wi.WorkItemId
                    JOIN ATEventDefinition ed on wir.EventID = ed.EventID
                    Where ed.server = @processAgent And ServerRequest = @serverRequest";

            // Fetch all required data in one go
            var workItemsToProcess = new List<EventModel>();

            await using (var connection = new SqlConnection(_connectionString))
            {
                await connection.OpenAsync();
                await using var cmd = new SqlCommand(sqlStr, connection);
                cmd.Parameters.AddWithValue("@processAgent", _agentConfig.HostName);
                // Cast to int so the parameter matches the integer column instead of being sent as
                // the enum's name.
                cmd.Parameters.AddWithValue("@serverRequest", (int)serverRequest);

                await using var reader = await cmd.ExecuteReaderAsync();
                while (await reader.ReadAsync())
                {
                    // Nullable columns map to null. The columns read directly with GetInt32 or
                    // GetString must be non-null, or the read throws.
                    workItemsToProcess.Add(new EventModel
                    {
                        WorkItemId = reader.GetInt32(reader.GetOrdinal("WorkItemId")),
                        WorkItemName = reader.GetString(reader.GetOrdinal("WorkItemName")),
                        SourceUser = reader.IsDBNull(reader.GetOrdinal("SourceUser")) ? null : reader.GetString(reader.GetOrdinal("SourceUser")),
                        QueueId = reader.IsDBNull(reader.GetOrdinal("QueueId")) ? null : reader.GetInt32(reader.GetOrdinal("QueueId")),
                        SourceQueueId = reader.IsDBNull(reader.GetOrdinal("SourceQueueId")) ? null : reader.GetInt32(reader.GetOrdinal("SourceQueueId")),
                        CurrentEventId = reader.GetInt32(reader.GetOrdinal("EventID")),
                        LastAction = reader.IsDBNull(reader.GetOrdinal("LastAction")) ? null : reader.GetString(reader.GetOrdinal("LastAction")),
                        ServerRequest = serverRequest,
                        CurrentEventType = (ATEventType)reader.GetInt32(reader.GetOrdinal("EventTypeID")),
                        CurrentEventName = reader.GetString(reader.GetOrdinal("EventName")),
                        NextEventId = reader.IsDBNull(reader.GetOrdinal("NextEventID")) ? null : reader.GetInt32(reader.GetOrdinal("NextEventID")),
                        CurrentProcessId = reader.IsDBNull(reader.GetOrdinal("ProcessID")) ? null : reader.GetInt32(reader.GetOrdinal("ProcessID"))
                    });
                }
                // All rows are buffered before any processing starts, so the read connection is
                // closed before the per-item work opens its own connections.
                await connection.CloseAsync();
            }

            if (workItemsToProcess.Count == 0)
            {
                _logger.Information("No work items to process for request: {serverRequest}", serverRequest);
                return true;
            }

            // The Count test is always true here because of the early return above; only the
            // request kind decides.
            if (workItemsToProcess.Count > 0 && serverRequest == ServerRequest.NewWorkItem)
            {
                foreach (var workItem in workItemsToProcess)
                {
                    //Set the CurrentEventId to the start event of the latest active version of the process that belongs to the event
                    //(where there is none, the work item stays at its own start event)
                    //This is the first event for the process and work item tracking record

                    var sqlStart = @"
                            WITH ProcessInfo AS (
                                SELECT pd.ProcessName
                                FROM ATEventDefinition ed
                                INNER JOIN ATProcessDefinition pd ON ed.ProcessId = pd.ProcessId
                                WHERE ed.EventId = @eventId
                            ),
                            LatestProcess AS (
                                SELECT pd.ProcessId
                                FROM ATProcessDefinition pd
                                INNER JOIN ProcessInfo pi ON pd.ProcessName = pi.ProcessName
                                WHERE pd.Status = 1
                                AND pd.ProcessVersion = (
                                    SELECT MAX(ProcessVersion)
                                    FROM ATProcessDefinition pd2
                                    WHERE pd2.ProcessName = pi.ProcessName
                                    AND pd2.Status = 1
                                )
                            )
                            SELECT ed.EventId
                            FROM ATEventDefinition ed
                            INNER JOIN LatestProcess lp ON ed.ProcessId = lp.ProcessId
                            WHERE ed.EventName = 'Start'";

                    // GetRecordValueAsync returns an empty string when no row comes back or the
                    // query fails, so TryParse fails and the current event is kept. Example: an
                    // item at event 42 of version 2 of process P, where version 3 is the newest
                    // with Status 1 and its Start event is 57, moves to event 57. If several rows
                    // match, only the first one read is used.
                    workItem.CurrentEventId = int.TryParse(await GetRecordValueAsync(sqlStart, new Dictionary<string, object>
                    {
                        {"@eventId", workItem.CurrentEventId}
                    }), out var startEventId) ? startEventId : workItem.CurrentEventId;

                    //The work item moves to that version's process (its tracking definitions and ATWorkItem.ProcessId)
                    workItem.CurrentProcessId = int.TryParse(await GetRecordValueAsync("SELECT ProcessID FROM ATEventDefinition WHERE EventID = @eventId",
                        new Dictionary<string, object> { {"@eventId", workItem.CurrentEventId} }), out var processId) ? processId : workItem.CurrentProcessId;
                }                
            }

            foreach (var workItem in workItemsToProcess)
            {
                try
                {
                    // A false result is only logged; the item is then also logged as processed on
                    // the next line.
                    if (!await ProcessWorkItemAsync(workItem))
                    {
                        _logger.Error("Failed to process work item {WorkItemId}", workItem.WorkItemId);
                    }

                    _logger.Information("Processed work item {WorkItemId}", workItem.WorkItemId);
                }
                catch (Exception ex)
                {
                    _logger.Error("Error processing work item {WorkItemId}: {ErrorMessage}", workItem.WorkItemId, ex.Message);
                    // Returning here skips the remaining items of this batch. The failing item has
                    // already had its error written and its OnError triggers run before the
                    // exception was rethrown.
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Steps run in a fixed order: load the trigger definitions, update ATWorkItem for new
        /// items, write tracking, run the OnArrival triggers, then call the keyed event processor.
        /// Returns true when the processor succeeds or a move trigger handed the item on, and false
        /// when no processor is registered or the processor reports failure. Any exception writes
        /// an error row, runs the OnError triggers and is rethrown.
        /// </summary>
        private async Task<bool> ProcessWorkItemAsync(EventModel eventModel)
        {
            // Declared outside the try so the catch can still run the OnError triggers. If loading
            // the definitions is what failed, the list is empty and no OnError trigger runs.
            List<ATTriggerDefinition> triggerDefinitions = new();
            // True when the item carries a source queue equal to the queue of its current event.
            // Example: SourceQueueId 7 with an event queue of 7 gives true, while a null
            // SourceQueueId always gives false.
            bool leavingQueue = false;

            try
            {
                //Get the trigger definitions for the event
                await using (var connection = new SqlConnection(_connectionString))
                {
                    await connection.OpenAsync();
                    // Loads the definitions for every hook; the OnArrival and OnError filters are
                    // applied to this one list further down.
                    triggerDefinitions = DefinitionRepository.GetTriggerDefinitions(connection, eventModel.CurrentEventId);
                    //A work item a user forwarded out of this event's queue leaves the event (as the queue processors tell): it does not arrive
                    leavingQueue = eventModel.SourceQueueId != null && eventModel.SourceQueueId == Repository.GetQueueId(connection, eventModel.CurrentEventId);
                }

                //Process the work item, we need to update the process of the work item
                //if the ProcessId for the event is different and also update the created date to prevent
                //Timeout errors because of long Hung event time diferences in OrangeWorks
                if(eventModel.ServerRequest == ServerRequest.NewWorkItem)
                {
                    await using (var connection = new SqlConnection(_connectionString))
                    {
                        await connection.OpenAsync();

                        // Applies only to new work items, after ProcessWorkItemsAsync has moved
                        // their event and process, so ATWorkItem follows the process the item now
                        // runs in.
                        var updateWorkItem = @"Update ATWorkItem SET ProcessId = @currentProcessId, Created = @created WHERE WorkItemId = @workItemId";
                        
                        await using var command = new SqlCommand(updateWorkItem, connection);
                        
                        command.Parameters.AddWithValue("@currentProcessId", eventModel.CurrentProcessId);
                        // DateTime.Now is the agent's local time, unlike the GETUTCDATE() values
                        // written elsewhere.
                        command.Parameters.AddWithValue("@created", DateTime.Now);
                        command.Parameters.AddWithValue("@workItemId", eventModel.WorkItemId);

                        await command.ExecuteNonQueryAsync();                        
                    }                    
                }

                // Runs before any trigger or processor, so a tracking record is attempted even
                // when a later move skips the processor. WriteTracking catches its own exceptions
                // and never stops this method.
                await WriteTracking(eventModel);

                //Execute trigger actions which are set to trigger on entry of the event
                foreach (var triggerDefinition in triggerDefinitions.Where(trigger => trigger.Hook == ATTriggerHook.OnArrival && !leavingQueue))
                {
                    // Only OnArrival definitions reach here, and none at all when leavingQueue is
                    // true; the processor below still runs in that case. A null QueueId or
                    // SourceQueueId is passed as 0.
                    if (await HandleTriggerAction(triggerDefinition,
                        //Email/MoveTo = ATTriggerAction
                        eventModel.CurrentEventType,
                        eventModel.CurrentEventId,
                        eventModel.WorkItemId,
                        eventModel.SourceUser,
                        eventModel.QueueId ?? 0, //Target Queue Id
                        eventModel.SourceQueueId ?? 0,
                        eventModel.LastAction))
                    {
                        //If the action is sendemail and returns true this means that it's not completed and stays in holding
                        //Until the email is responded to: the event's processor holds it (a Queue/User event in its queue, until a user forwards it)
                        //A move (to an event or a process) hands the work item on, so the event's own processor does not run
                        if (triggerDefinition.Action == ATTriggerAction.SendToEvent || triggerDefinition.Action == ATTriggerAction.SendToProcess)
                        {
                            // Returning here skips the event processor. A successful action of any
                            // other kind, or any failed action, falls through to the next trigger
                            // and then to the processor.
                            return true;
                        }
                    }
                }

                // The scope lives until the method returns, so the processor and its scoped
                // dependencies are disposed after ProcessEventAsync completes.
                await using var scope = _serviceProvider.CreateAsyncScope();
                // Processors are registered as keyed services with the event type as the key; an
                // unregistered type gives null instead of an exception.
                var processor = scope.ServiceProvider.GetKeyedService<IEventProcessor>(eventModel.CurrentEventType);
                if (processor == null)
                {
                    _logger.Error("No processor found for event type: {EventType}, WorkItemId: {WorkItemId}", eventModel.CurrentEventType, eventModel.WorkItemId);
                    return false;
                }

                // A null CurrentProcessId is passed as 0.
                if (!await processor.ProcessEventAsync(eventModel, eventModel.CurrentProcessId ?? 0))
                {
                    _logger.Error("Processor failed for event type: {EventType}, WorkItemId: {WorkItemId}", eventModel.CurrentEventType, eventModel.WorkItemId);
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                // The error path runs in this order: log, write the error row, run the OnError
                // triggers, rethrow. An exception thrown by WriteErrorAsync or by a trigger here
                // leaves the catch early and replaces the original exception.
                _logger.Error(ex, "Error while processing WorkItemId={WorkItemId}, WorkItemReferenceId={WorkItemReferenceId}", eventModel.WorkItemId);
                await WriteErrorAsync(eventModel.WorkItemId, ex);

                //Execute trigger actions which are set to trigger on error
                foreach (var triggerDefinition in triggerDefinitions.Where(trigger => trigger.Hook == ATTriggerHook.OnError))
                {
                    //Email/MoveTo = ATTriggerAction
                    await HandleTriggerAction(triggerDefinition, eventModel.CurrentEventType, eventModel.CurrentEventId, eventModel.WorkItemId, eventModel.SourceUser, eventModel.QueueId ?? 0, eventModel.SourceQueueId ?? 0, eventModel.LastAction);
                }
                // Rethrowing with throw; keeps the original stack trace and makes
                // ProcessWorkItemsAsync stop its batch.
                throw;
            }
        }

        /// <summary>
        /// Finds pending references for this host whose expiration has passed, runs each one's
        /// OnExpireWorkItem triggers, and deletes its pending rows. There is no try around each
        /// item, so an exception stops the remaining items and is caught by the loop in
        /// ExecuteAsync.
        /// </summary>
        private async Task ProcessPendingWorkItemsAsync()
        {
            // ExpirationTime is compared with GETUTCDATE(), so it must be stored in UTC. The inner
            // join to ATQueue leaves out references whose QueueId is null or has no matching
            // ATQueue row.
            var sqlStr = @$"SELECT TOP({_agentConfig.ProcessLimit}) wi.WorkItemId, wi.WorkItemName, wir.SourceUser, wir.QueueId, wir.SourceQueueId, wir.EventID, wir.LastAction, ed.EventTypeID, ed.EventName, ed.NextEventID, ed.ProcessID
                    FROM ATPendingWorkItemReference pwir
                    JOIN ATWorkItemReference wir ON pwir.PendingWorkItemReferenceId = wir.WorkItemReferenceId
                    JOIN ATWorkItem wi ON wir.WorkItemId = wi.WorkItemId
                    JOIN ATEventDefinition ed on wir.EventID = ed.EventID
                    JOIN ATQueue q on wir.QueueId = q.Id
                    Where ed.server = @processAgent AND pwir.ExpirationTime < GETUTCDATE()";

            // Fetch all required data in one go
            var workItemsToProcess = new List<EventModel>();

            await using (var connection = new SqlConnection(_connectionString))
            {
                await connection.OpenAsync();
                await using var cmd = new SqlCommand(sqlStr, connection);
                cmd.Parameters.AddWithValue("@processAgent", _agentConfig.HostName);
                await using var reader = await cmd.ExecuteReaderAsync();
                while (await reader.ReadAsync())
                {
                    // ServerRequest is not set here, so it keeps EventModel's default value.
                    workItemsToProcess.Add(new EventModel
                    {
                        WorkItemId = reader.GetInt32(reader.GetOrdinal("WorkItemId")),
                        WorkItemName = reader.GetString(reader.GetOrdinal("WorkItemName")),
                        SourceUser = reader.IsDBNull(reader.GetOrdinal("SourceUser")) ? null : reader.GetString(reader.GetOrdinal("SourceUser")),
                        QueueId = reader.IsDBNull(reader.GetOrdinal("QueueId")) ? null : reader.GetInt32(reader.GetOrdinal("QueueId")),
                        SourceQueueId = reader.IsDBNull(reader.GetOrdinal("SourceQueueId")) ? null : reader.GetInt32(reader.GetOrdinal("SourceQueueId")),
                        CurrentEventId = reader.GetInt32(reader.GetOrdinal("EventID")),
                        LastAction = reader.IsDBNull(reader.GetOrdinal("LastAction")) ? null : reader.GetString(reader.GetOrdinal("LastAction")),
                        CurrentEventType = (ATEventType)reader.GetInt32(reader.GetOrdinal("EventTypeID")),
                        CurrentEventName = reader.GetString(reader.GetOrdinal("EventName")),
                        NextEventId = reader.IsDBNull(reader.GetOrdinal("NextEventID")) ? null : reader.GetInt32(reader.GetOrdinal("NextEventID")),
                        CurrentProcessId = reader.IsDBNull(reader.GetOrdinal("ProcessID")) ? null : reader.GetInt32(reader.GetOrdinal("ProcessID"))
                    });
                }
                await connection.CloseAsync();
            }

            if (workItemsToProcess.Count == 0)
            {
                _logger.Information("No expired work items to process");
                return;
            }

            foreach (var workItem in workItemsToProcess)
            {
                // Items are awaited one at a time, so a slow trigger delays every later expired
                // item.
                await ProcessPendingWorkItemAsync(workItem);
            }
        }

        private async Task ProcessPendingWorkItemAsync(EventModel expiredWorkItemModel)
        {
            List<ATTriggerDefinition> triggerDefinitions = new();

            //Get the trigger definitions for the event
            await using (var connection = new SqlConnection(_connectionString))
            {
                await connection.OpenAsync();
                // The repository is asked for this hook only, and the Where clause below filters
                // again, so only OnExpireWorkItem definitions run.
                triggerDefinitions = DefinitionRepository.GetTriggerDefinitions(connection, expiredWorkItemModel.CurrentEventId, ATTriggerHook.OnExpireWorkItem);
            }

            //Execute trigger actions which are set to trigger on expiry of the event
            foreach (var triggerDefinition in triggerDefinitions.Where(trigger => trigger.Hook == ATTriggerHook.OnExpireWorkItem))
            {
                // The result is ignored: a failed trigger is only logged inside
                // HandleTriggerAction, and the pending rows are still deleted below.
                await HandleTriggerAction(triggerDefinition, expiredWorkItemModel.CurrentEventType, expiredWorkItemModel.CurrentEventId, expiredWorkItemModel.WorkItemId, expiredWorkItemModel.SourceUser, expiredWorkItemModel.QueueId ?? 0, expiredWorkItemModel.SourceQueueId ?? 0, expiredWorkItemModel.LastAction);
            }            

            //The expiry is handled once: the pending work item is done (as a user's forward deletes it)
            await using (var connection = new SqlConnection(_connectionString))
            {
                await connection.OpenAsync();
                // Deletes the pending row of every reference of this work item, not only the
                // expired one. Example: work item 10 with pending references 100 and 101 loses
                // both rows, so neither one expires again.
                await using var command = new SqlCommand("DELETE FROM ATPendingWorkItemReference WHERE PendingWorkItemReferenceId IN (SELECT WorkItemReferenceId FROM ATWorkItemReference WHERE WorkItemId = @workItemId)", connection);
                command.Parameters.AddWithValue("@workItemId", expiredWorkItemModel.WorkItemId);
                await command.ExecuteNonQueryAsync();
            }
        }

        /// <summary>
        /// Writes one tracking record for the item's current event when its process and event have
        /// a tracking definition with a message, and can also copy values into external tables. The
        /// message is rendered through the scoped IMessageProcessor and LastAction supplies the
        /// button id. Timer events are written only when no reference is already pending on the
        /// event. Any exception is logged by its message only and swallowed.
        /// </summary>
        private async Task WriteTracking(EventModel eventModel)
        {
            try
            {
                await using var scope = _serviceProvider.CreateAsyncScope();
                var messageProcessor = scope.ServiceProvider.GetRequiredService<IMessageProcessor>();

                await using var connection = new SqlConnection(_connectionString);
                await connection.OpenAsync();

                string sqlStr = "";
                string buttonId = "";

                // A null CurrentProcessId is looked up as process 0.
                var trackingDefinition = TrackingRepository.GetTrackingDefinition(connection, eventModel.CurrentProcessId ?? 0, eventModel.CurrentEventId);

                // With no definition, or an empty message, nothing is written for this event.
                if (trackingDefinition != null && !String.IsNullOrEmpty(trackingDefinition.Message))
                {
                    int? knownQueueId = null;

                    // Only Queue and User events have a queue of their own, which the message
                    // processor receives as KnownQueueId; other event types pass null.
                    if (eventModel.CurrentEventType == ATEventType.Queue || eventModel.CurrentEventType == ATEventType.User)
                    {
                        knownQueueId = Repository.GetQueueId(connection, eventModel.CurrentEventId);
                    }

                    var processedMessage = await messageProcessor.ProcessMessage(new MessageModel
                    {
                        Message = trackingDefinition.Message,
                        WorkItemId = eventModel.WorkItemId,
                        SourceUser = eventModel.SourceUser,
                        SourceQueueId = eventModel.SourceQueueId ?? 0,
                        EventId = eventModel.CurrentEventId,
                        LastAction = eventModel.LastAction,
                        KnownQueueId = knownQueueId
                    });

                    if (!String.IsNullOrEmpty(eventModel.LastAction))
                    {
                        var splitLastAction = "";

                        // The button name is the text after the first colon. Example:
                        // "Forward:Approve" has its colon at index 7 and gives "Approve". With no
                        // colon, or with the colon first or last, the name stays empty.
                        int colonPosition = eventModel.LastAction.IndexOf(':');

                        if (colonPosition > 0 && colonPosition < eventModel.LastAction.Length - 1)
                        {
                            splitLastAction = eventModel.LastAction.Substring(colonPosition + 1);
                        }

                        sqlStr = "SELECT [Id] FROM [ATButton] WHERE [ButtonName] = @actionButtonName";
                        
                        // A failed lookup or a missing button gives an empty id, which is still
                        // passed to InsertTrackingRecord.
                        buttonId = await GetRecordValueAsync(sqlStr, new Dictionary<string, object>
                        {
                            {"@actionButtonName", splitLastAction}
                        });
                    }

                    // Defaults to "0" so every non-Timer event goes on to the insert.
                    var timerCount = "0";
                    
                    if (eventModel.CurrentEventType == ATEventType.Timer)
                    {
                        //Get a count of Timer records for the current event In Timer - if there are any then stop we only want to add one record
                        sqlStr = "Select count(1) as recCnt from ATWorkItemReference WHERE WorkItemId = @workItemId AND PendEventId = @eventId";

                        // The count comes back as text. Any reference already pending on this
                        // event (a count such as "2") skips the insert, and so does an empty
                        // result from a failed query, because only the exact text "0" passes the
                        // check below.
                        timerCount = await GetRecordValueAsync(sqlStr, new Dictionary<string, object>
                        {
                            {"@workItemId", eventModel.WorkItemId},
                            {"@processId", eventModel.CurrentProcessId ?? 0},
                            {"@eventId", eventModel.CurrentEventId }
                        });
                    }                

                    if (timerCount == "0")
                    {
                        // The rendered message, the button id and the source context are stored
                        // together under the tracking definition id.
                        TrackingRepository.InsertTrackingRecord(connection, trackingDefinition.Id, eventModel.WorkItemId, eventModel.LastAction, eventModel.SourceQueueId ?? 0, eventModel.SourceUser, buttonId, processedMessage);

                        if (trackingDefinition.EnabledExternal)
                        {
                            // Each template pairs one external connection string with the column
                            // definitions to fill in that database.
                            var externalTrackingTemplates = TrackingRepository.GetExternalTrackingData(connection, trackingDefinition.Id);

                            foreach (var externalTrackingTemplate in externalTrackingTemplates)
                            {
                                using var externalConnection = new SqlConnection(externalTrackingTemplate.ConnectionString);

                                // The table name comes from the first definition, so each template
                                // needs at least one definition. An empty list throws
                                // InvalidOperationException, which the outer catch logs, and the
                                // remaining templates are skipped. The name is inserted into the
                                // SQL exactly as stored.
                                var tableName = externalTrackingTemplate.ExternalTrackingDefinitions.First().DbTableName;
                                // Brackets are stripped so the same name can serve as both column
                                // and parameter. Example: "[Amount]" becomes the column [Amount]
                                // and the parameter @Amount.
                                var columnNames = externalTrackingTemplate.ExternalTrackingDefinitions.Select(def => def.DbColumnName.Replace("[", "").Replace("]", "")).ToList();
                                var insertSql = $"INSERT INTO {tableName} ({string.Join(", ", columnNames.Select(c => "[" + c + "]"))}) VALUES ({string.Join(", ", columnNames.Select(c => "@" + c))})";

                                var command = new SqlCommand(insertSql, externalConnection);

                                foreach (var externalTrackingDefinition in externalTrackingTemplate.ExternalTrackingDefinitions)
                                {
                                    var valueToProcess = string.Empty;

                                    // A source type not listed here leaves the value empty, which
                                    // ParseValueBySqlDbType turns into null.
                                    switch (externalTrackingDefinition.SourceType)
                                    {
                                        case ATExternalTrackingSourceType.PDSystemValue:
                                            {
                                                // The source value is wrapped in double braces and
                                                // rendered as a one-placeholder message through the
                                                // same processor as the tracking text; no
                                                // KnownQueueId is passed.
                                                valueToProcess = await messageProcessor.ProcessMessage(new MessageModel
                                                {
                                                    Message = "{{" + externalTrackingDefinition.SourceValue + "}}",
                                                    WorkItemId = eventModel.WorkItemId,
                                                    SourceUser = eventModel.SourceUser,
                                                    SourceQueueId = eventModel.SourceQueueId ?? 0,
                                                    EventId = eventModel.CurrentEventId,
                                                    LastAction = eventModel.LastAction
                                                });

                                                break;
                                            }
                                        case ATExternalTrackingSourceType.FolderField:
                                            {
                                                // Reads the named folder field of this work item
                                                // within its current process, passing a null process
                                                // id as 0.
                                                valueToProcess = FolderFieldRepository.GetFolderFieldInstanceValue(connection, eventModel.WorkItemId, externalTrackingDefinition.SourceValue, eventModel.CurrentProcessId ?? 0);
                                                break;
                                            }
                                        case ATExternalTrackingSourceType.TextEntry:
                                            {
                                                // Text entries are used literally.
                                                valueToProcess = externalTrackingDefinition.SourceValue;
                                                break;
                                            }
                                    }

                                    // Process the value based on the SQL data type
                                    var parsedValue = ParseValueBySqlDbType(valueToProcess, externalTrackingDefinition.DbDataType);

                                    // Brackets must be stripped exactly as the insert statement
                                    // did, so each parameter name matches its placeholder.
                                    var columnName = externalTrackingDefinition.DbColumnName.Replace("[", "").Replace("]", "");
                                    command.Parameters.AddWithValue("@" + columnName, parsedValue);
                                }

                                // The external connection opens only after every parameter is
                                // built, and the insert runs synchronously, one template at a
                                // time.
                                externalConnection.Open();
                                command.ExecuteNonQuery();
                                externalConnection.Close();
                            }
                        }
                    }

                    await connection.CloseAsync();
                }
            }
            catch (Exception ex)
            {
                // Only ex.Message is logged, without the stack trace.
                _logger.Error("Error in WriteTracking. {message}", ex.Message);
            }
        }

        /// <summary>
        /// Returns the first column of the first row as text, or an empty string when there is no
        /// row, the value is DBNull, or anything throws. Callers such as the start-event lookup
        /// rely on that empty result to keep their current value. Example: a count(1) result of 0
        /// returns "0".
        /// </summary>
        private async Task<string> GetRecordValueAsync(string sqlStatement, Dictionary<string, object> parameters = null)
        {
            string recordValue = "";
            await using (var connection = new SqlConnection(_connectionString))
            {
                try
                {
                    await connection.OpenAsync();

                    await using var command = new SqlCommand(sqlStatement, connection);

                    // A null or empty dictionary adds no parameters, so the statement must then
                    // have none.
                    if (parameters?.Count > 0)
                    {
                        foreach (var param in parameters)
                        {
                            command.Parameters.AddWithValue(param.Key, param.Value);
                        }
                    }

                    await using var reader = await command.ExecuteReaderAsync();
                    if (await reader.ReadAsync())
                    {
                        // DBNull.ToString() gives an empty string, so a NULL value is treated like
                        // a missing row.
                        recordValue = reader[0]?.ToString() ?? "";
                    }

                    if (String.IsNullOrEmpty(recordValue))
                    {
                        _logger.Warning("No value retrieved in GetRecordValueAsync for statement {SqlStatement}", sqlStatement);
                    }

                    return recordValue;
                }
                catch (Exception ex)
                {
                    // Errors are logged and turned into an empty result, so callers cannot tell a
                    // failure from an empty row.
                    _logger.Error("Error for statement {SqlStatement}: {ErrorMessage}", sqlStatement, ex.Message);
                    return "";
                }
                finally
                {
                    // Runs on both return paths; disposal at the end of the using would also close
                    // the connection.
                    await connection.CloseAsync();
                }
            }
        }

        /// <summary>
        /// Turns text into a value typed for the target SQL column, using the type name and any
        /// length, precision or scale it contains. Null or empty input gives null. Text that fails
        /// to parse is returned unchanged as a string, and so is text for any unknown type.
        /// </summary>
        private static object ParseValueBySqlDbType(string value, string sqlDbType)
        {
            if (string.IsNullOrEmpty(value))
                return null;

            // Extract base type and length/precision from sqlDbType
            // Example: "nvarchar(50)" -> baseType: "nvarchar", length: 50
            // Example: "decimal(18, 2)" -> baseType: "decimal", precision: 18, scale: 2
            var match = Regex.Match(sqlDbType, @"^(\w+)\s*(?:\((\d+)(?:,\s*(\d+))?\))?$");
            // A type string that does not fit the pattern, such as "varchar(max)", leaves group 1
            // empty and falls to the default case. Lower-casing makes "NVARCHAR(50)" match the
            // "nvarchar" case. A null type string makes Regex.Match throw.
            var baseType = match.Groups[1].Value.ToLower();
            // For decimal types this first number is the precision, not a length, and their case
            // does not use it.
            var length = match.Groups[2].Success ? int.Parse(match.Groups[2].Value) : (int?)null;
            var scale = match.Groups[3].Success ? int.Parse(match.Groups[3].Value) : (int?)null;

            switch (baseType)
            {
                case "int":
                case "smallint":
                case "tinyint":
                    // smallint and tinyint are also parsed as int, with no check against their
                    // narrower ranges.
                    return int.TryParse(value, out var intValue) ? intValue : (object)value;

                case "bigint":
                    return long.TryParse(value, out var longValue) ? longValue : (object)value;

                case "float":
                case "real":
                    // The .NET TryParse methods used here follow the host's current culture, so
                    // whether "1.5" or "1,5" parses depends on its settings.
                    return double.TryParse(value, out var doubleValue) ? doubleValue : (object)value;

                case "decimal":
                case "numeric":
                case "money":
                case "smallmoney":
                    // A scale of 0 returns a long when the text is a whole number. Otherwise the
                    // value is rounded to the scale with Math.Round's default midpoint rule, which
                    // rounds halves to even. Examples: "3.14159" for decimal(18, 2) gives 3.14;
                    // "2.5" for decimal(10,0) fails the long parse and rounds to 2; "money" has no
                    // scale and is parsed without rounding.
                    if (scale.HasValue)
                    {
                        // Handle integer case (scale = 0)
                        if (scale == 0 && long.TryParse(value, out var longVal))
                        {
                            return longVal; // Return as long for integer
                        }
                        else if (decimal.TryParse(value, out var decimalValue))
                        {
                            return Math.Round(decimalValue, scale.Value); // Round to scale
                        }
                    }
                    else if (decimal.TryParse(value, out var decimalValue2))
                    {
                        return decimalValue2;
                    }
                    return value;

                case "bit":
                    // The words are matched case-insensitively: "TRUE" gives true and "0" gives
                    // false, while any other text, such as "yes", stays a string.
                    return value == "1" || value.ToLower() == "true" ? true :
                           value == "0" || value.ToLower() == "false" ? false :
                           (object)value;

                case "datetime":
                case "date":
                case "time":
                case "smalldatetime":
                case "datetime2":
                case "datetimeoffset":
                    // Every date and time type parses to DateTime; a time-only text such as
                    // "14:30" gets today's date.
                    return DateTime.TryParse(value, out var dateValue) ? dateValue : (object)value;

                case "nchar":
                case "char":
                    // Return string, applying length constraint if specified
                    if (length.HasValue)
                    {
                        // Fixed-length types are cut or padded to the length. Example: "abc" for
                        // char(5) gives "abc  ", and "abcdefg" gives "abcde". Without a length the
                        // text is returned as it is.
                        return value.Length > length.Value
                            ? value.Substring(0, length.Value)
                            : value.PadRight(length.Value, ' '); // Pad fixed-length types
                    }
                    return value;

                // Variable-length types are only truncated, never padded. Example: "abcd" for
                // varchar(3) gives "abc".
                case "nvarchar":
                case "varchar":
                    // Return string, truncate if exceeding length
                    if (length.HasValue && value.Length > length.Value)
                        return value.Substring(0, length.Value);
                    return value;

                default:
                    // For unknown types, default to string
                    return value;
            }
        }

        /// <summary>
        /// Builds the trigger processor for the definition's action and runs it against one
        /// connection, which is disposed when the method returns. For Queue and User events, the
        /// email and move-to-event processors also get the event's queue id, and email additionally
        /// gets the source user, source queue, event and last action. All other cases use the base
        /// call with only the trigger action and work item id. Returns the processor's result,
        /// logging a failure first.
        /// </summary>
        private async Task<bool> HandleTriggerAction(
            ATTriggerDefinition triggerDefinition,
            ATEventType eventType,
            int eventId,
            int workItemId,
            string sourceUser,
            int queueId,
            int sourceQueueId,
            string lastAction)
        {
            await using var scope = _serviceProvider.CreateAsyncScope();
            var messageProcessor = scope.ServiceProvider.GetRequiredService<IMessageProcessor>();
            // The factory takes the action type and the scoped message processor; the scope is
            // disposed when this method returns.
            var triggerProcessor = TriggerProcessorFactory.GetTriggerProcessor(triggerDefinition.Action, messageProcessor);

            using var connection = new SqlConnection(_connectionString);
            
            // Only Queue and User events have a queue of their own, so only they use the richer
            // overloads.
            bool isTargetEvent = eventType == ATEventType.Queue || eventType == ATEventType.User;
            
            bool success;

            //Comes from the worker needs sourceUser, sourceQueueId and lastAction

            if (triggerProcessor is EmailTriggerProcessor emailProcessor && isTargetEvent)
            {
                //Does not work with start event
                var knownQueueId = Repository.GetQueueId(connection, eventId);
                success = await emailProcessor.ProcessTrigger(connection, triggerDefinition.TriggerAction, 
                    workItemId, sourceUser, sourceQueueId, eventId, lastAction, knownQueueId);
            }
            else if (triggerProcessor is MoveToEventTriggerProcessor moveToEventProcessor && isTargetEvent)
            {
                var knownQueueId = Repository.GetQueueId(connection, eventId);
                success = await moveToEventProcessor.ProcessTrigger(connection, triggerDefinition.TriggerAction, workItemId, knownQueueId);
            }
            else
            {
                // Reached by every other action, and also by email or move-to-event triggers on
                // events that are not Queue or User events.
                success = await triggerProcessor.ProcessTrigger(connection, triggerDefinition.TriggerAction, workItemId);
            }

            if (!success)
            {
                _logger.Error($"Trigger processing failed for trigger type {triggerDefinition.Action} in ProcessWorkItem for work item {workItemId}");
            }

            return success;
        }

        /// <summary>
        /// Records an exception for a work item. It picks the item's most relevant reference, looks
        /// up names for the error row, updates that reference, and inserts a row into ATErrors.
        /// Lookups that find nothing leave "(unknown)" texts and reference id 0, and the error row
        /// is still written.
        /// </summary>
        private async Task WriteErrorAsync(int workItemId, Exception ex)
        {
            //Writes the error and marks the latest work item reference as in error

            string message = ex.ToString();
            // Keeps the first 1999 characters so the text fits the 2000-character parameter below.
            // Example: a 2500-character exception text is stored as 1999 characters.
            if (message.Length > 2000)
                message = message[..1999];

            await using var connection = new SqlConnection(_connectionString);
            await connection.OpenAsync();

            //Get latest reference row plus process and work item info
            int workItemReferenceId = 0;
            int? eventId = null;
            string workItemName = "(unknown)";
            string processGroup = "(unknown)";
            string processName = "(unknown)";

            // Rows with the lowest Expired value come first and, among those, the newest reference
            // id, so TOP (1) picks the newest of the least-expired references. A work item with no
            // matching process or process group row returns nothing here.
            await using (var cmd = new SqlCommand(@"
                SELECT TOP (1)
                    wir.WorkItemReferenceId,
                    wir.EventID,
                    wi.WorkItemName,
                    pg.ProcessGroup,
                    pd.ProcessName
                FROM ATWorkItemReference wir
                JOIN ATWorkItem wi ON wi.WorkItemId = wir.WorkItemId
                JOIN ATProcessDefinition pd ON pd.ProcessId = wi.ProcessId
                JOIN ATProcessGroup pg ON pg.ProcessGroupId = pd.ProcessGroupId
                WHERE wir.WorkItemId = @workItemId
                ORDER BY 
                    wir.Expired ASC,
                    wir.WorkItemReferenceId DESC;",
                connection))
            {
                cmd.Parameters.Add("@workItemId", SqlDbType.Int).Value = workItemId;

                await using var reader = await cmd.ExecuteReaderAsync();
                if (await reader.ReadAsync())
                {
                    workItemReferenceId = reader.GetInt32(0);
                    eventId = reader.IsDBNull(1) ? (int?)null : reader.GetInt32(1);

                    workItemName = reader.IsDBNull(2)
                        ? "(unknown)"
                        : reader.GetString(2);

                    processGroup = reader.IsDBNull(3)
                        ? "(unknown)"
                        : reader.GetString(3);

                    processName = reader.IsDBNull(4)
                        ? "(unknown)"
                        : reader.GetString(4);
                }
            }

            // Look up Event name
            string eventName = "(unknown)";
            // Event ids that are null, zero or negative are not looked up.
            if (eventId.HasValue && eventId.Value > 0)
            {
                await using var cmd = new SqlCommand(
                    "SELECT EventName FROM ATEventDefinition WHERE EventId = @eventId;",
                    connection);

                cmd.Parameters.Add("@eventId", SqlDbType.Int).Value = eventId.Value;

                var result = await cmd.ExecuteScalarAsync();
                // A NULL or missing event name leaves "(unknown)".
                eventName = result as string ?? "(unknown)";
            }

            // Mark the reference as in error
            if (workItemReferenceId != 0)
            {
                // Runs only when a reference was found; it sets that reference's ServerRequest to
                // 999 and stamps LastActionDate in UTC.
                await using var cmd = new SqlCommand(@"
                UPDATE ATWorkItemReference
                SET ServerRequest = 999,
                    LastActionDate = GETUTCDATE()
                WHERE WorkItemReferenceId = @workItemReferenceId;",
                connection);

                cmd.Parameters.Add("@workItemReferenceId", SqlDbType.Int).Value = workItemReferenceId;

                await cmd.ExecuteNonQueryAsync();
            }

            // Write error row
            await using (var cmd = new SqlCommand(@"
                INSERT INTO ATErrors
                (
                    ErrorDate,
                    ProcessGroup,
                    ProcessName,
                    WorkItemName,
                    WorkItemId,
                    WorkItemReferenceId,
                    Event,
                    Message
                )
                VALUES
                (
                    GETUTCDATE(),
                    @processGroup,
                    @processName,
                    @workItemName,
                    @workItemId,
                    @workItemReferenceId,
                    @eventName,
                    @message
                );",
                connection))
            {
                // Parameters are typed explicitly here, unlike the AddWithValue calls elsewhere,
                // so the text values are sent as nvarchar with fixed sizes.
                cmd.Parameters.Add("@processGroup", SqlDbType.NVarChar, 255).Value = processGroup;
                cmd.Parameters.Add("@processName", SqlDbType.NVarChar, 255).Value = processName;
                cmd.Parameters.Add("@workItemName", SqlDbType.NVarChar, 255).Value = workItemName;
                cmd.Parameters.Add("@workItemId", SqlDbType.Int).Value = workItemId;
                cmd.Parameters.Add("@workItemReferenceId", SqlDbType.Int).Value = workItemReferenceId;
                cmd.Parameters.Add("@eventName", SqlDbType.NVarChar, 255).Value = eventName;
                cmd.Parameters.Add("@message", SqlDbType.NVarChar, 2000).Value = message ?? (object)DBNull.Value;

                await cmd.ExecuteNonQueryAsync();
            }
        }
    }
}
