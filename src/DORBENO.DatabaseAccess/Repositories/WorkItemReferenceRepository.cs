/*
 * Creates, clones, reads, locks, forwards and deletes work items and their reference rows through
 * one EF Core context over SQL Server. Create and clone each run inside a single transaction and
 * call SaveChanges after every parent insert, so that generated WorkItemId and DocumentId values
 * exist before child rows point at them. Forwarding and event updates do not delete anything; they
 * rewrite routing columns such as QueueId, EventId and ServerRequest on the reference row. Bulk
 * deletion bypasses the change tracker and runs raw parameterised DELETE and UPDATE statements in
 * chunks of 1000 ids. Dependent tables are cleared first and the work item rows last, all inside
 * one transaction.
 */
using DORBENO.Core.Constants;
using DORBENO.Core.Enums;
using DORBENO.Core.Exceptions;
using DORBENO.Core.Helpers;
using DORBENO.Core.Models.Processing;
using DORBENO.Core.Models.Request;
using DORBENO.DatabaseAccess.Extensions;
using DORBENO.DatabaseAccess.Helpers;
using DORBENO.DatabaseAccess.Interfaces;
using DORBENO.DatabaseAccess.FenvozoDataContext;
using DORBENO.DatabaseAccess.FenvozoDataModels;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage;
using Serilog;
using Polly;
using System.Data;

namespace DORBENO.DatabaseAccess.Repositories
{
    /// <summary>
    /// Repository for AtworkItemReference rows that also writes the linked work item, field
    /// instance, document, note and tracking rows through the same context instance it passes to
    /// the base class.
    /// </summary>
    public class WorkItemReferenceRepository : FENVOZORepository<AtworkItemReference>, IWorkItemReferenceRepository
    {
        /// <summary>
        /// Kept alongside the base class copy so every method here shares one change tracker and
        /// one connection. A transaction begun by a method therefore covers all of that method's
        /// SaveChanges calls and raw commands.
        /// </summary>
        private readonly GalveVik2015Context _galveVik2015Context;
        /// <summary>
        /// Used for progress messages, the debug SQL dump in the inbox query, and error logging
        /// when bulk deletion fails.
        /// </summary>
        private readonly ILogger _logger;

        public WorkItemReferenceRepository(GalveVik2015Context context, ILogger logger) : base(context)
        {
            _galveVik2015Context = context;
            _logger = logger;
        }

        /// <summary>
        /// Returns the references assigned to the requesting user. The user name is matched
        /// case-insensitively by lowering both sides, so a stored "ADMIN" matches a request for
        /// "Admin". Results are untracked, freshly built objects holding only the projected
        /// columns.
        /// </summary>
        public async Task<List<AtworkItemReference>> GetInboxWorkItems(
            BaseRequest baseRequest)
        {
            // Lowered once in memory. The query lowers the column in SQL, so mixed-case stored
            // values still compare equal.
            var normalizedUserName = baseRequest.UserName.ToLowerInvariant();

            // The projection fills only the listed properties. Everything else on the reference
            // (Priority, ServerRequest, EventId) and on the nested work item (WorkItemId,
            // Priority) stays at its default. These objects must not be saved back as if they were
            // full rows.
            IQueryable<AtworkItemReference> query = _galveVik2015Context.AtworkItemReferences
                .AsNoTracking()
                .Where(wir => wir.AssignedTo != null 
                    && wir.AssignedTo.ToLower() == normalizedUserName)
                .Select(x => new AtworkItemReference
                {
                    WorkItemReferenceId = x.WorkItemReferenceId,
                    WorkItemId = x.WorkItemId,
                    QueueId = x.QueueId,
                    Queue = x.Queue,
                    LastAction = x.LastAction,
                    AssignedTo = x.AssignedTo,
                    WorkItem = new AtworkItem
                    {
                        LockedBy = x.WorkItem.LockedBy,
                        WorkItemName = x.WorkItem.WorkItemName,
                        Created = x.WorkItem.Created,
                        Creator = x.WorkItem.Creator,
                        ProcessId = x.WorkItem.ProcessId,
                        Process = new AtprocessDefinition()
                        {
                            ProcessId = x.WorkItem.Process.ProcessId,
                            ProcessName = x.WorkItem.Process.ProcessName,
                            ProcessVersion = x.WorkItem.Process.ProcessVersion,
                        }
                    }
                });

            // ToQueryString only renders the SQL without running it. It is built on every call,
            // whether or not debug logging is enabled.
            var sqlQuery = query.ToQueryString();
            _logger.Debug("GetInboxWorkItems SQL query: {SQLQuery}", sqlQuery);

            // Executes the query. If nothing is assigned to the user, the result is an empty list
            // rather than null.
            List<AtworkItemReference> result = await query.ToListAsync();
            _logger.Information("Retrieved {Count} inbox work items for user {UserName}", result.Count, baseRequest.UserName);
            return result;
        }

        /// <summary>
        /// Lists the references in the requested queue whose ServerRequest is 0. Creation and
        /// forwarding in this class set non-zero ServerRequest codes, so rows carrying such a code
        /// are left out. Ordering is by Priority, with WorkItemReferenceId as a stable tie-breaker.
        /// </summary>
        public async Task<List<AtworkItemReference>> GetAllowedWorkItems(
            WorkItemByQueueRequest listWorkItemsByQueueRequest)
        {
            // The Atdocuments projection yields at most one placeholder document, which carries
            // only the SignedBy of the lowest DocumentId. For documents 7 and 3, the SignedBy
            // comes from document 3. With no documents, the list is empty.
            var workItems = await _galveVik2015Context.AtworkItemReferences.AsNoTracking()
                .Where(wiReference =>
                    wiReference.Queue.Id == listWorkItemsByQueueRequest.QueueId &&
                    wiReference.ServerRequest == 0)
                .OrderBy(wiReference => wiReference.Priority)
                .ThenBy(wiReference => wiReference.WorkItemReferenceId)
                .Select(wiReference => new AtworkItemReference()
                {
                    WorkItemReferenceId = wiReference.WorkItemReferenceId,
                    QueueId = wiReference.QueueId,
                    Queue = wiReference.Queue,
                    LastAction = wiReference.LastAction,
                    WorkItem = new AtworkItem()
                    {
                        WorkItemId = wiReference.WorkItem.WorkItemId,
                        WorkItemName = wiReference.WorkItem.WorkItemName,
                        LockedBy = wiReference.WorkItem.LockedBy,
                        Created = wiReference.WorkItem.Created,
                        Creator = wiReference.WorkItem.Creator,
                        Atdocuments = wiReference.WorkItem.Atdocuments.Any() ? new List<Atdocument>() { new Atdocument { SignedBy = wiReference.WorkItem.Atdocuments.OrderBy(d => d.DocumentId).Select(d => d.SignedBy).FirstOrDefault() } } : new List<Atdocument>()
                    }
                }).ToListAsync();

            // Queue id is logged along with the count, so an empty result can be traced to a
            // specific queue.
            _logger.Information("Retrieved {Count} allowed work items for queue {QueueId}", workItems.Count, listWorkItemsByQueueRequest.QueueId);

            return workItems;
        }

        /// <summary>
        /// Builds a new work item and its reference, then the request's folder fields, documents
        /// (each with template field values) and notes. Everything happens in one transaction. Any
        /// failure, including a parse error in a field value, rolls back all rows and rethrows
        /// wrapped in a plain Exception.
        /// </summary>
        public async Task<AtworkItemReference> CreateWorkItemAsync(
            CreateWorkItemRequest createWorkItemRequest,
            string userName)
        {
            // Every SaveChanges below runs inside this transaction. The intermediate saves produce
            // ids but become durable only at CommitAsync.
            using var transaction = _galveVik2015Context.Database.BeginTransaction();

            try
            {
                _logger.Information("Starting to create workitem: {WorkItemName}", createWorkItemRequest.WorkItemName);

                // A new item always starts unlocked, with the fixed priority 50 and a local-time
                // creation stamp.
                AtworkItem newWorkItem = new AtworkItem() {
                    WorkItemName = createWorkItemRequest.WorkItemName,
                    Created = DateTime.Now,
                    Creator = userName,
                    Priority = 50,
                    LockedBy = null,
                    ProcessId = createWorkItemRequest.ProcessId
                };

                _galveVik2015Context.AtworkItems.Add(newWorkItem);
                // Saved immediately so the database-generated WorkItemId is available to the
                // reference and child rows built next.
                _galveVik2015Context.SaveChanges();

                // Takes the first Start-type event definition of the requested process. Its
                // EventId becomes the reference's starting event.
                AteventDefinition startEvent = _galveVik2015Context.AteventDefinitions.FirstOrDefault(eventDef => eventDef.ProcessId == createWorkItemRequest.ProcessId && eventDef.EventTypeId == (int)ATEventType.Start)!;

                // The reference gets no queue. It is flagged with the NewWorkItem server request,
                // and the process id is passed as the request parameter. Status and Expired start
                // at 0.
                var newWorkItemReference = new AtworkItemReference
                {
                    WorkItemId = newWorkItem.WorkItemId,
                    Expired = 0,
                    Status = 0,
                    EventId = startEvent.EventId,
                    ServerRequest = (int)ServerRequest.NewWorkItem,
                    ServerRequestParam = createWorkItemRequest.ProcessId
                };
                _galveVik2015Context.AtworkItemReferences.Add(newWorkItemReference);
                _galveVik2015Context.SaveChanges();

                // Each folder field becomes a row in the table for its type. Dates and numbers are
                // parsed with the current culture, so "1,5" becomes 1.5 under a comma-decimal
                // culture but 15 under en-US. An unparseable value throws and rolls back the whole
                // creation.
                foreach (var folderField in createWorkItemRequest.FolderFields)
                {
                    switch (folderField.FolderFieldType)
                    {
                        case FieldInstanceType.Date:
                        {
                            // Both the navigation and the foreign key are set. EF links the row to
                            // the already saved work item either way.
                            var folderFieldDate = new AtfieldInstanceDate
                            {
                                FieldId = folderField.FolderFieldId,
                                FieldName = folderField.FolderFieldName,
                                FieldValue = DateTime.Parse(folderField.FolderFieldValue),
                                WorkItem = newWorkItem,
                                WorkItemId = newWorkItem.WorkItemId
                            };
                            _galveVik2015Context.AtfieldInstanceDates.Add(folderFieldDate);
                            break;
                        }
                        case FieldInstanceType.Number:
                        {
                            var folderFieldNumber = new AtfieldInstanceNumber
                            {
                                FieldId = folderField.FolderFieldId,
                                FieldName = folderField.FolderFieldName,
                                FieldValue = decimal.Parse(folderField.FolderFieldValue),
                                WorkItem = newWorkItem,
                                WorkItemId = newWorkItem.WorkItemId
                            };
                            _galveVik2015Context.AtfieldInstanceNumbers.Add(folderFieldNumber);
                            break;
                        }
                        // Strings are stored unparsed.
                        case FieldInstanceType.String:
                        {
                            var folderFieldString = new AtfieldInstanceString
                            {
                                FieldId = folderField.FolderFieldId,
                                FieldName = folderField.FolderFieldName,
                                FieldValue = folderField.FolderFieldValue,
                                WorkItem = newWorkItem,
                                WorkItemId = newWorkItem.WorkItemId
                            };
                            _galveVik2015Context.AtfieldInstanceStrings.Add(folderFieldString);
                            break;
                        }
                        // Option values are stored as the raw request text, the same way as
                        // strings.
                        case FieldInstanceType.Option:
                        {
                            var folderFieldOption = new AtfieldInstanceOption
                            {
                                FieldId = folderField.FolderFieldId,
                                FieldName = folderField.FolderFieldName,
                                FieldValue = folderField.FolderFieldValue,
                                WorkItem = newWorkItem,
                                WorkItemId = newWorkItem.WorkItemId
                            };
                            _galveVik2015Context.AtfieldInstanceOptions.Add(folderFieldOption);
                            break;
                        }
                        // An unrecognised field type throws. The catch block below turns this into
                        // a rollback of everything created so far.
                        default: throw new ArgumentOutOfRangeException(nameof(folderField.FolderFieldType), folderField.FolderFieldType, null);
                    }
                }

                // All folder field rows are written in one save.
                _galveVik2015Context.SaveChanges();

                // Each document is decoded from base64; invalid base64 throws and rolls back. A
                // missing DisplayOrder defaults to 1. DocumentTemplateId from the request is
                // stored as the document's CabinetId.
                foreach (var document in createWorkItemRequest.Documents)
                {
                    var newDocument = new Atdocument
                    {
                        DocumentName = document.DocumentName,
                        Document = Convert.FromBase64String(document.DocumentFile),
                        WorkItemId = newWorkItem.WorkItemId,
                        CabinetId = document.DocumentTemplateId,
                        UserName = userName,
                        ReviewStatusId = 1,
                        LastModified = DateTime.Now,
                        DisplayOrder = document.DisplayOrder.GetValueOrDefault(1),
                    };
                    _galveVik2015Context.Atdocuments.Add(newDocument);
                    // Saved per document, because the generated DocumentId is needed for the
                    // template row written just after.
                    _galveVik2015Context.SaveChanges();


                    // Loads the cabinet that the request's template id points at, together with
                    // its field definitions.
                    var documentTemplate = await _galveVik2015Context.AtdocumentCabinets
                        .Include(cabinet => cabinet.AtdocumentCabinetDefs)
                        .FirstOrDefaultAsync(cabinet => cabinet.CabinetId == document.DocumentTemplateId);

                    // Hands the cabinet name, the new DocumentId and the request's document field
                    // values to the helper. The clone path uses the same helper to write field
                    // values it read from the cabinet's template table.
                    await DocumentTemplateDefTableHelper.InsertRecordIntoTemplateTableAsync(
                        documentTemplate.CabinetName,
                        newDocument.DocumentId,
                        document.DocumentFields,
                        _galveVik2015Context);
                }

                // Notes are attributed to the creating user and stamped with the local time. Each
                // note is saved as it is added.
                foreach (var note in createWorkItemRequest.Notes)
                {
                    var newNote = new Atnote
                    {
                        Note = note.Note,
                        WorkItemId = newWorkItem.WorkItemId,
                        Submitter = userName,
                        SubmitDate = DateTime.Now
                    };
                    _galveVik2015Context.Atnotes.Add(newNote);
                    _galveVik2015Context.SaveChanges();
                }


                _logger.Information("Successfully created workitem: {WorkItemName}", createWorkItemRequest.WorkItemName);

                // Commits only after every child row is written. The returned reference carries
                // its generated WorkItemReferenceId.
                await transaction.CommitAsync();
                return newWorkItemReference;
            }
            catch (Exception e)
            {
                // Rolls back all the saves above. The original exception is preserved as
                // InnerException of the rethrown one.
                transaction.Rollback();
                throw new Exception("Failed to create work item.", e);
            }
        }

        /// <summary>
        /// Duplicates a work item from the supplied original reference. Its WorkItem must be
        /// loaded, because priority, due date, comment and process are read from it. The copy
        /// includes the routing state, field instances, work-item notes, tracking history, and
        /// documents with their notes and template field values. It then adds a new tracking record
        /// for the queue's event. The lock is not carried over.
        /// </summary>
        public async Task<AtworkItemReference> CloneWorkItemAsync(
            CloneWorkItemRequest cloneWorkItemRequest,
            string userName,
            AtworkItemReference originalWorkItemReference)
        {
            // Also used explicitly by the raw reader command further down. That command is bound
            // to this transaction's DbTransaction.
            using var transaction = _galveVik2015Context.Database.BeginTransaction();
            try
            {
                _logger.Information("Starting work item clone operation for original work item with WorkItemReferenceId {WorkItemReferenceId}.", cloneWorkItemRequest.WorkItemReferenceId);

                // The name, creator and creation time are new. Priority, due date, comment,
                // process and expiry are copied. LockedBy is cleared.
                var newWorkItem = new AtworkItem()
                {
                    WorkItemName = cloneWorkItemRequest.NewWorkItemName,
                    Creator = userName,
                    Created = DateTime.Now,
                    Priority = originalWorkItemReference.WorkItem.Priority,
                    DueDate = originalWorkItemReference.WorkItem.DueDate,
                    Atcomment = originalWorkItemReference.WorkItem.Atcomment,
                    LockedBy = null,
                    ProcessId = originalWorkItemReference.WorkItem.ProcessId,
                    Expired = originalWorkItemReference.WorkItem.Expired,
                };
                _galveVik2015Context.AtworkItems.Add(newWorkItem);
                _galveVik2015Context.SaveChanges();

                // The queue is fetched through this context, so the clone's navigation points at a
                // tracked entity and not at the object on the passed-in reference. It is null if
                // the queue no longer exists.
                var queue = await _galveVik2015Context.Atqueues.FirstOrDefaultAsync(q => q.Id == originalWorkItemReference.QueueId);
                // Routing columns are copied one by one, including AssignedTo, EventId and
                // ServerRequest. The clone therefore starts in the same queue, at the same event
                // and with the same assignee as the original.
                var newWorkItemReference = new AtworkItemReference()
                {
                    WorkItemId = newWorkItem.WorkItemId,
                    QueueId = originalWorkItemReference.QueueId,
                    Queue = queue,
                    SourceUser = originalWorkItemReference.SourceUser,
                    SourceQueueId = originalWorkItemReference.SourceQueueId,
                    ArrivalDate = originalWorkItemReference.ArrivalDate,
                    EventId = originalWorkItemReference.EventId,
                    ExpirationTime = originalWorkItemReference.ExpirationTime,
                    Expired = originalWorkItemReference.Expired,
                    Successor = originalWorkItemReference.Successor,
                    ServerRequest = originalWorkItemReference.ServerRequest,
                    ServerRequestParam = originalWorkItemReference.ServerRequestParam,
                    Status = originalWorkItemReference.Status,
                    AssignedTo = originalWorkItemReference.AssignedTo,
                    LastAction = originalWorkItemReference.LastAction,
                    PendEventId = originalWorkItemReference.PendEventId,
                    PendQueueId = originalWorkItemReference.PendQueueId,
                    Draft = originalWorkItemReference.Draft,
                    Priority = originalWorkItemReference.Priority,
                    PendExpirationTime = originalWorkItemReference.PendExpirationTime,
                    LastActionDate = originalWorkItemReference.LastActionDate,
                    LastViewDate = originalWorkItemReference.LastViewDate
                };

                _galveVik2015Context.AtworkItemReferences.Add(newWorkItemReference);
                _galveVik2015Context.SaveChanges();

                // Clone Folder Fields
                var workItemFolderFieldsDate = await _galveVik2015Context.AtfieldInstanceDates
                    .Where(fi => fi.WorkItemId == originalWorkItemReference.WorkItemId)
                    .ToListAsync();
                // Each of the four field types is queried by the original WorkItemId and
                // re-pointed at the new work item. The rows are only added here and are written
                // together by the save after the option loop.
                foreach (var folderField in workItemFolderFieldsDate)
                {
                    var folderFieldDate = new AtfieldInstanceDate
                    {
                        FieldId = folderField.FieldId,
                        FieldName = folderField.FieldName,
                        FieldValue = folderField.FieldValue,
                        WorkItem = newWorkItem,
                        WorkItemId = newWorkItem.WorkItemId
                    };
                    _galveVik2015Context.AtfieldInstanceDates.Add(folderFieldDate);
                }
                var workItemFolderFieldsNumber = await _galveVik2015Context.AtfieldInstanceNumbers
                    .Where(fi => fi.WorkItemId == originalWorkItemReference.WorkItemId)
                    .ToListAsync();
                foreach (var folderField in workItemFolderFieldsNumber)
                {
                    var folderFieldNumber = new AtfieldInstanceNumber
                    {
                        FieldId = folderField.FieldId,
                        FieldName = folderField.FieldName,
                        FieldValue = folderField.FieldValue,
                        WorkItem = newWorkItem,
                        WorkItemId = newWorkItem.WorkItemId
                    };
                    _galveVik2015Context.AtfieldInstanceNumbers.Add(folderFieldNumber);
                }
                var workItemFolderFieldsString = await _galveVik2015Context.AtfieldInstanceStrings
                    .Where(fi => fi.WorkItemId == originalWorkItemReference.WorkItemId)
                    .ToListAsync();
                foreach (var folderField in workItemFolderFieldsString)
                {
                    var folderFieldString = new AtfieldInstanceString
                    {
                        FieldId = folderField.FieldId,
                        FieldName = folderField.FieldName,
                        FieldValue = folderField.FieldValue,
                        WorkItem = newWorkItem,
                        WorkItemId = newWorkItem.WorkItemId
                    };
                    _galveVik2015Context.AtfieldInstanceStrings.Add(folderFieldString);
                }
                var workItemFolderFieldsOption = await _galveVik2015Context.AtfieldInstanceOptions
                    .Where(fi => fi.WorkItemId == originalWorkItemReference.WorkItemId)
                    .ToListAsync();
                foreach (var folderField in workItemFolderFieldsOption)
                {
                    var folderFieldOption = new AtfieldInstanceOption
                    {
                        FieldId = folderField.FieldId,
                        FieldName = folderField.FieldName,
                        FieldValue = folderField.FieldValue,
                        WorkItem = newWorkItem,
                        WorkItemId = newWorkItem.WorkItemId
                    };
                    _galveVik2015Context.AtfieldInstanceOptions.Add(folderFieldOption);
                }
                // Writes the cloned rows for all four field types in one save.
                _galveVik2015Context.SaveChanges();

                // Clone Notes
                var workItemNotes = await _galveVik2015Context.Atnotes
                    .Where(n => n.WorkItemId == originalWorkItemReference.WorkItemId && n.DocumentId == null)
                    .ToListAsync();
                // Only notes with no DocumentId are copied here. Document notes are copied later
                // with the new document's id, so they are neither duplicated nor left on the old
                // document.
                foreach (var note in workItemNotes)
                {
                    var workItemNote = new Atnote
                    {
                        WorkItemId = newWorkItem.WorkItemId,
                        Submitter = note.Submitter,
                        SubmitDate = note.SubmitDate,
                        Note = note.Note
                    };
                    _galveVik2015Context.Atnotes.Add(workItemNote);
                }
                _galveVik2015Context.SaveChanges();

                // Clone Tracking Record
                var workItemTrackingRecords = await _galveVik2015Context.AttrackingRecords
                    .Where(tr => tr.WorkItemId == originalWorkItemReference.WorkItemId)
                    .ToListAsync();
                // Tracking records keep their original dates, users and messages, so the clone's
                // history reads the same as the original's up to this point.
                foreach (var trackingRecord in workItemTrackingRecords)
                {
                    var workItemTrackingRecord = new AttrackingRecord
                    {
                        TrackingDate = trackingRecord.TrackingDate,
                        WorkItemId = newWorkItem.WorkItemId,
                        UserName = trackingRecord.UserName,
                        TrackingDefinitionId = trackingRecord.TrackingDefinitionId,
                        LastActionId = trackingRecord.LastActionId,
                        Message = trackingRecord.Message
                    };
                    _galveVik2015Context.AttrackingRecords.Add(workItemTrackingRecord);
                }
                _galveVik2015Context.SaveChanges();

                // Clone Documents
                var workItemDocuments = await _galveVik2015Context.Atdocuments
                    .Where(d => d.WorkItemId == originalWorkItemReference.WorkItemId)
                    .ToListAsync();

                // The document content bytes and metadata are copied as they are. Only WorkItemId
                // and the generated DocumentId differ from the source document.
                foreach (var document in workItemDocuments)
                {
                    var newDocument = new Atdocument
                    {
                        DocumentName = document.DocumentName,
                        ReviewStatusId = document.ReviewStatusId,
                        ReviewNumber = document.ReviewNumber,
                        CabinetId = document.CabinetId,
                        WorkItemId = newWorkItem.WorkItemId,
                        DocumentSize = document.DocumentSize,
                        DisplayOrder = document.DisplayOrder,
                        Document = document.Document,
                        DocumentLink = document.DocumentLink,
                        UserName = document.UserName,
                        SignedBy = document.SignedBy,
                        LastModified = document.LastModified,
                    };
                    _galveVik2015Context.Atdocuments.Add(newDocument);
                    // Saved here so the new DocumentId exists before the document notes and the
                    // template row refer to it.
                    _galveVik2015Context.SaveChanges();

                    // Notes tied to the source document are copied with DocumentId switched to the
                    // new document.
                    var documentNotes = await _galveVik2015Context.Atnotes
                        .Where(n => n.DocumentId == document.DocumentId)
                        .ToListAsync();
                    foreach (var note in documentNotes)
                    {
                        var documentNote = new Atnote
                        {
                            WorkItemId = newWorkItem.WorkItemId,
                            DocumentId = newDocument.DocumentId,
                            Submitter = note.Submitter,
                            SubmitDate = note.SubmitDate,
                            Note = note.Note
                        };
                        _galveVik2015Context.Atnotes.Add(documentNote);
                    }
                    _galveVik2015Context.SaveChanges();

                    // Clone Document Fields
                    var documentTemplate = await _galveVik2015Context.AtdocumentCabinets
                        .Include(c => c.AtdocumentCabinetDefs)
                        .FirstOrDefaultAsync(c => c.CabinetId == document.CabinetId);

                    // A document whose cabinet no longer exists is copied without template field
                    // values.
                    if (documentTemplate != null)
                    {
                        // The template table name is derived from the cabinet name. The same
                        // derivation is used by the bulk delete.
                        var documentTemplateTableName = DocumentTemplateTableConstants.GetDocumentTemplateTableName(documentTemplate.CabinetName);

                        // The field definitions supply the column list for the read and the data
                        // type of each value when it is re-inserted.
                        var documentTemplateFieldDefs = await _galveVik2015Context.AtdocumentCabinetDefs
                            .Where(cd => cd.CabinetId == documentTemplate.CabinetId)
                            .ToListAsync();

                        var documentTemplateFieldNames = documentTemplateFieldDefs.Select(fd => fd.FieldName);
                        // Only the document id is a parameter. The table name and column names are
                        // concatenated from the cabinet and its field definitions. The DocumentId
                        // column comes first, then one column per defined field. For fields Amount
                        // and DueOn, the SELECT lists the id column, Amount and DueOn.
                        var loadDocumentTemplateFieldInstancesSql = $"SELECT {string.Join(", ", documentTemplateFieldNames.Prepend(DocumentTemplateTableConstants.DocumentIdColumnName))} FROM {documentTemplateTableName} WHERE DocumentId = @documentId";

                        var documentTemplateFieldInstances = new Dictionary<string, object>();
                        // A raw ADO command on the context's connection. SqlClient refuses to
                        // execute a command on a connection with a pending local transaction
                        // unless that transaction is assigned, hence the next line.
                        using (var command = _galveVik2015Context.Database.GetDbConnection().CreateCommand())
                        {
                            command.Transaction = transaction.GetDbTransaction();
                            command.CommandText = loadDocumentTemplateFieldInstancesSql;

                            var documentIdParameter = new SqlParameter("@documentId", document.DocumentId);
                            command.Parameters.Add(documentIdParameter);

                            // Paired with CloseConnectionAsync after the reader is disposed. The
                            // transaction started above has already opened this connection.
                            await _galveVik2015Context.Database.OpenConnectionAsync();
                            using (var reader = await command.ExecuteReaderAsync())
                            {
                                // Only the first matching row is read. Null columns are skipped,
                                // so only values that exist are carried to the clone.
                                if (await reader.ReadAsync())
                                {
                                    foreach (var fieldName in documentTemplateFieldNames)
                                    {
                                        if (reader[fieldName] != DBNull.Value)
                                        {
                                            documentTemplateFieldInstances[fieldName] = reader[fieldName];
                                        }
                                    }
                                }
                            }
                            await _galveVik2015Context.Database.CloseConnectionAsync();
                        }


                        // Each value found becomes a field request whose type comes from the
                        // matching definition's FieldDataTypeId. Values pass through ToString, so
                        // a decimal 12.5 becomes "12.5" or "12,5" depending on the current
                        // culture.
                        var newDocumentTemplateFieldInstances = new List<UpdateDocumentFieldRequest>();
                        foreach (var documentTemplateFieldInstance in documentTemplateFieldInstances)
                        {
                            var documentTemplateFieldDef = documentTemplateFieldDefs.FirstOrDefault(fd => fd.FieldName == documentTemplateFieldInstance.Key);
                            newDocumentTemplateFieldInstances.Add(new UpdateDocumentFieldRequest()
                            {
                                FieldName = documentTemplateFieldInstance.Key,
                                FieldType = (ATDocumentFieldType)documentTemplateFieldDef.FieldDataTypeId!.Value,
                                FieldValue = documentTemplateFieldInstance.Value.ToString()
                            });
                        }


                        // Writes the copied values for the new DocumentId with the same helper
                        // that creation uses.
                        await DocumentTemplateDefTableHelper.InsertRecordIntoTemplateTableAsync(
                            documentTemplate.CabinetName,
                            newDocument.DocumentId,
                            newDocumentTemplateFieldInstances,
                            _galveVik2015Context);
                    }
                }

                // Looks up the tracking definition for the queue's event. With no queue or no
                // definition, no clone tracking record is written. The message comes from the
                // request.
                var trackingDefinition = queue == null ? null : await _galveVik2015Context.AttrackingDefinitions.FirstOrDefaultAsync(td => td.EventId == queue.EventId);
                if (trackingDefinition != null)
                {
                    var newTrackingRecord = new AttrackingRecord
                    {
                        TrackingDate = DateTime.Now,
                        WorkItemId = newWorkItem.WorkItemId,
                        UserName = userName,
                        TrackingDefinitionId = trackingDefinition.Id,
                        Message = cloneWorkItemRequest.CloneTrackingRecordMessage
                    };
                    _galveVik2015Context.AttrackingRecords.Add(newTrackingRecord);
                    _galveVik2015Context.SaveChanges();
                }

                _logger.Information(
                    "Successfully cloned work item with WorkItemReferenceId {OldWorkItemReferenceId}. New cloned WorkItemReferenceId: {NewWorkItemReferenceId}.",
                    cloneWorkItemRequest.WorkItemReferenceId, newWorkItemReference.WorkItemReferenceId);

                // Commits only after all copies are written. The returned reference carries the
                // new WorkItemReferenceId.
                await transaction.CommitAsync();

                return newWorkItemReference;
            }
            catch (Exception e)
            {
                // Rolls back every row inserted for the clone. The cause is kept as
                // InnerException.
                transaction.Rollback();
                throw new Exception("Failed to clone work item.", e);
            }
        }

        /// <summary>
        /// Returns null when the work item id is unknown; otherwise it always returns a message.
        /// Only the unlocked case writes to the database. A lock held by anyone, including the same
        /// user, is reported and left unchanged.
        /// </summary>
        public async Task<string?> LockWorkItem(
            int workItemId,
            string userName)
        {
            var workItem = _galveVik2015Context.AtworkItems.FirstOrDefault(wi => wi.WorkItemId == workItemId);
            if (workItem == null) return null;

            // An empty LockedBy counts as unlocked, just like null.
            if (!String.IsNullOrEmpty(workItem.LockedBy)) {
                return workItem.LockedBy != userName
                    ? $"Work item is already locked by another user: {workItem.LockedBy}."
                    : $"Work item is already locked by this user: {workItem.LockedBy}.";
            }

            // The lock is set by writing the caller's name into LockedBy.
            workItem.LockedBy = userName;
            _galveVik2015Context.AtworkItems.Update(workItem);
            await _galveVik2015Context.SaveChangesAsync();
           
            return $"Work item {workItemId} successfully locked by user {userName}.";
        }

        /// <summary>
        /// Moves a reference out of its queue on a user's action. The current queue becomes
        /// SourceQueueId, QueueId is cleared, and the row is flagged with the
        /// ForwardExistingWorkItem server request. LastAction records "user:action", for example
        /// "user1:Approve". Returns null when the reference is not found.
        /// </summary>
        public async Task<AtworkItemReference?> ForwardWorkItemAsync(
            ForwardWorkItemRequest forwardWorkItemRequest,
            string userName)
        {
            // WorkItem is included so the returned reference comes back with its work item loaded.
            var workItemReference = await _galveVik2015Context.AtworkItemReferences
                .Include(wiReference => wiReference.WorkItem)
                .FirstOrDefaultAsync(w => w.WorkItemReferenceId == forwardWorkItemRequest.WorkItemReferenceId);

            if (workItemReference == null) return null;

            workItemReference.SourceQueueId = workItemReference.QueueId;
            workItemReference.QueueId = null;
            workItemReference.SourceUser = userName;
            workItemReference.ServerRequest = (int)ServerRequest.ForwardExistingWorkItem;
            workItemReference.ServerRequestParam = 0;
            workItemReference.LastAction = userName + ":" + forwardWorkItemRequest.ActionFromDropDown;
            workItemReference.LastActionDate = DateTime.Now;

            // Update marks every column as modified, including columns of the included WorkItem
            // through the graph walk. The next line repeats this for the reference entry. As a
            // result, whole rows are written, not only the changed columns.
            _galveVik2015Context.AtworkItemReferences.Update(workItemReference);
            _galveVik2015Context.Entry(workItemReference).State = EntityState.Modified;
            await _galveVik2015Context.SaveChangesAsync();
            return workItemReference;
        }

        /// <summary>
        /// Variant that takes event, pending event, pending queue and server request values from
        /// the request. QueueId and SourceQueueId are left as they are. SingleOrDefaultAsync throws
        /// InvalidOperationException if the work item has more than one reference row.
        /// </summary>
        public async Task<AtworkItemReference?> ForwardWorkItemAsync(
           ForwardWorkItemServerRequest forwardWorkItemRequest)
        {
            var workItemReference = await _galveVik2015Context.AtworkItemReferences
                .SingleOrDefaultAsync(w => w.WorkItemId == forwardWorkItemRequest.WorkItemId);

            if (workItemReference == null) return null;

            workItemReference.EventId = forwardWorkItemRequest.EventId;
            workItemReference.PendEventId = forwardWorkItemRequest.PendEventId;
            workItemReference.PendQueueId = forwardWorkItemRequest.PendingQueueId;
            workItemReference.ServerRequest = (int)forwardWorkItemRequest.ServerRequest;
            workItemReference.ServerRequestParam = forwardWorkItemRequest.ServerRequestParam;
            workItemReference.LastActionDate = DateTime.Now;

            // The entity is tracked, so only the columns changed above are written.
            await _galveVik2015Context.SaveChangesAsync();
            return workItemReference;
        }

        /// <summary>
        /// Applies the same queue-leaving changes as the user forward to every reference in the
        /// list. Nothing is saved here: the changes are staged in the change tracker and written by
        /// the next SaveChanges on this context. Returns the same list instance.
        /// </summary>
        public async Task<List<AtworkItemReference>> ForwardWorkItemListAsync(
            List<AtworkItemReference> atworkItems, 
            string action,
            string userName)
        {
            foreach (var workItemReference in atworkItems)
            {
                workItemReference.SourceQueueId = workItemReference.QueueId;
                workItemReference.QueueId = null;
                // The navigation is cleared together with QueueId, so the Update call below does
                // not attach the old queue or carry its relation back.
                workItemReference.Queue = null!;
                workItemReference.SourceUser = userName;
                workItemReference.ServerRequest = (int)ServerRequest.ForwardExistingWorkItem;
                workItemReference.ServerRequestParam = 0;
                workItemReference.LastAction = userName + ":" + action;
                workItemReference.LastActionDate = DateTime.Now;

                _galveVik2015Context.AtworkItemReferences.Update(workItemReference);
            }

            return atworkItems;
        }

        /// <summary>
        /// True only when another user holds the lock. It is false when the item is unlocked or
        /// locked by the same user, and a missing item throws. The comparison runs in memory and is
        /// case-sensitive, so a lock held by "UserA" blocks "usera".
        /// </summary>
        public async Task<bool> IsLockedForUserByWorkItemId(
            int workItemId,
            string userName)
        {
            var workItem =  await _galveVik2015Context.AtworkItems
                .AsNoTracking()
                .FirstOrDefaultAsync(w => w.WorkItemId == workItemId);

            if (workItem == null) {
                throw new Exception($"WorkItem with work item id {workItemId} was not found.");
            }

            if (string.IsNullOrEmpty(workItem.LockedBy))  {
                return false;
            }

            return userName != workItem.LockedBy;
        }

        /// <summary>
        /// Same question asked by reference id. A missing reference throws NotFoundException. The
        /// second query runs in SQL, where the user name comparison follows the column collation
        /// rather than C# ordinal equality.
        /// </summary>
        public async Task<bool> IsLockedForUserByWorkItemReferenceId(
             int workItemReferenceId,
             string userName)
        {
            var query = _galveVik2015Context.AtworkItemReferences
                .Where(w => w.WorkItemReferenceId == workItemReferenceId);

            // A separate existence check distinguishes "not found" from "not locked". It costs an
            // extra round trip.
            if (!await query.AnyAsync())
            {
                throw new NotFoundException($"WorkItem with work item reference id {workItemReferenceId} was not found.");
            }
            return await query
                .Where(w => !String.IsNullOrEmpty(w.WorkItem.LockedBy) && w.WorkItem.LockedBy != userName)
                .AnyAsync();
        }

        /// <summary>
        /// Moves a work item onto the first event of the given type in the given process and
        /// switches the item's ProcessId to that process. Queue, source and request parameter are
        /// cleared, and the ForwardExistingWorkItem request is set. Returns true when SaveChanges
        /// reports at least one affected row.
        /// </summary>
        public async Task<bool> UpdateEventId(
            int workItemId,
            ATEventType eventType,
            int processId)
        {
            var eventDefinition = await _galveVik2015Context.AteventDefinitions.FirstOrDefaultAsync(ed => ed.EventTypeId == (int)eventType && ed.ProcessId == processId);
            var workItemToUpdate = await _galveVik2015Context.AtworkItems.FirstOrDefaultAsync(w => w.WorkItemId == workItemId);
            // If a work item has several references, only the first one returned is updated.
            var workItemReference = await _galveVik2015Context.AtworkItemReferences.FirstOrDefaultAsync(w => w.WorkItemId == workItemId);

            workItemToUpdate.ProcessId = processId;
            workItemReference.EventId = eventDefinition.EventId;
            workItemReference.QueueId = null;
            workItemReference.SourceQueueId = null;
            workItemReference.SourceUser = null;
            workItemReference.ServerRequest = (int)ServerRequest.ForwardExistingWorkItem;
            workItemReference.ServerRequestParam = null;
            workItemReference.LastActionDate = DateTime.Now;

            return await _galveVik2015Context.SaveChangesAsync() > 0;
        }

        /// <summary>
        /// Sets the reference to a specific event and to the first queue bound to that event.
        /// QueueId becomes null when no queue has that event. The other routing fields are reset as
        /// in the overload above.
        /// </summary>
        public async Task<bool> UpdateEventId(
               int workItemId,
               int eventId)
        {
            var newQueue = await _galveVik2015Context.Atqueues.FirstOrDefaultAsync(q => q.EventId == eventId);
            var workItemReference = await _galveVik2015Context.AtworkItemReferences.FirstOrDefaultAsync(w => w.WorkItemId == workItemId);

            workItemReference.EventId = eventId;
            workItemReference.QueueId = newQueue?.Id;
            workItemReference.SourceQueueId = null;
            workItemReference.SourceUser = null;
            workItemReference.ServerRequest = (int)ServerRequest.ForwardExistingWorkItem;
            workItemReference.ServerRequestParam = null;
            workItemReference.LastActionDate = DateTime.Now;

            return await _galveVik2015Context.SaveChangesAsync() > 0;
        }

        /// <summary>
        /// Clears the lock of the reference's work item whoever holds it, with no check of the
        /// caller. Returns null when the reference is not found.
        /// </summary>
        public async Task<string?> UnlockWorkItem(
            int workItemReferenceId)
        {
            var workItem = _galveVik2015Context.AtworkItemReferences
                .Include(w => w.WorkItem)
                .FirstOrDefault(w => w.WorkItemReferenceId == workItemReferenceId)?.WorkItem;
            
            if (workItem == null) return null;

            workItem.LockedBy = null;
            _galveVik2015Context.AtworkItems.Update(workItem);
            await _galveVik2015Context.SaveChangesAsync();

            return $"Work item {workItemReferenceId} successfully unlocked.";
        }

        /// <summary>
        /// Deletes the given work items and everything keyed to them, and returns only the number
        /// of ATWorkItem rows removed. Ids are de-duplicated, so [5, 5, 9] becomes [5, 9]. A null
        /// or empty input returns 0 without opening a transaction. Tables that point at a document,
        /// reference or work item are cleared before the row they point at.
        /// </summary>
        public async Task<int> DeleteWorkItemsAsync(
            IEnumerable<int> workItemIds,
            CancellationToken ct = default)
        {
            var wiIds = workItemIds?.Distinct().ToArray() ?? Array.Empty<int>();
            if (wiIds.Length == 0) return 0;

            // Automatic change detection is switched off for the duration of the call, because all
            // work goes through raw SQL. The finally block restores the previous setting on every
            // exit path.
            var oldAutoDetect = _galveVik2015Context.ChangeTracker.AutoDetectChangesEnabled;
            _galveVik2015Context.ChangeTracker.AutoDetectChangesEnabled = false;

            await using var tx = await _galveVik2015Context.Database.BeginTransactionAsync(ct);
            try
            {
                // Document ids and cabinet names are captured before ATDocument rows are deleted,
                // because template rows can only be found through them. Despite its name, this
                // list holds every document of the work items, with or without a cabinet.
                var documentsWithTemplate = await _galveVik2015Context.Atdocuments
                    .AsNoTracking()
                    .Where(d => wiIds.Contains(d.WorkItemId))
                    .Select(d => new { d.DocumentId, d.CabinetId, CabinetName = d.Cabinet != null ? d.Cabinet.CabinetName : null })
                    .ToListAsync(ct);

                // Only documents with a non-blank cabinet name have template rows. Grouping by
                // name gives one chunked delete per template table.
                var docsByTemplate = documentsWithTemplate
                    .Where(d => !string.IsNullOrWhiteSpace(d.CabinetName))
                    .GroupBy(d => d.CabinetName!)
                    .ToList();

                // Reference ids are collected up front, because several tables below are keyed by
                // reference id rather than work item id.
                var workItemReferenceIds = await _galveVik2015Context.AtworkItemReferences
                    .AsNoTracking()
                    .Where(r => wiIds.Contains(r.WorkItemId))
                    .Select(r => r.WorkItemReferenceId)
                    .ToListAsync(ct);

                foreach (var group in docsByTemplate)
                {
                    var tableName = DocumentTemplateTableConstants.GetDocumentTemplateTableName(group.Key.Trim());
                    // The name is bracket-quoted, with any closing bracket doubled as SQL Server
                    // requires: a]b becomes [dbo].[a]]b].
                    var safeTable = $"[dbo].[{tableName?.Replace("]", "]]")}]";
                    var docIdsInTemplate = group.Select(d => d.DocumentId).Distinct().ToArray();

                    await DeleteByInListAsync(
                        _galveVik2015Context,
                        safeTable,
                        "DocumentId",
                        docIdsInTemplate,
                        ct);
                }

                // The tables keyed by reference id are skipped entirely when the work items have
                // no references.
                if (workItemReferenceIds.Count > 0)
                {
                    await DeleteByInListAsync(
                        _galveVik2015Context,
                        "[dbo].[ATSplit]",
                        "SplitWorkItemRef",
                        workItemReferenceIds,
                        ct);

                    await DeleteByInListAsync(
                        _galveVik2015Context,
                        "[dbo].[ATSplit]",
                        "SourceWorkItemRef",
                        workItemReferenceIds,
                        ct);

                    await DeleteByInListAsync(
                        _galveVik2015Context,
                        "[dbo].[ATTaskInstance]",
                        "WorkItemReferenceID",
                        workItemReferenceIds,
                        ct);

                    await DeleteByInListAsync(
                        _galveVik2015Context,
                        "[dbo].[ATStack]",
                        "WorkItemRef",
                        workItemReferenceIds,
                        ct);

                    await DeleteByInListAsync(
                        _galveVik2015Context,
                        "[dbo].[ATExceptionNote]",
                        "WorkItemReferenceID",
                        workItemReferenceIds,
                        ct);
                }

                // Notes attached to the work items' documents are removed by DocumentId. Notes
                // keyed by WorkItemId follow.
                if (documentsWithTemplate.Count > 0)
                {
                    await DeleteByInListAsync(
                        _galveVik2015Context,
                        "[dbo].[ATNote]",
                        "DocumentId",
                        documentsWithTemplate.Select(d => d.DocumentId),
                        ct);
                }

                await DeleteByInListAsync(
                    _galveVik2015Context,
                    "[dbo].[ATNote]",
                    "WorkItemId",
                    wiIds,
                    ct);

                await DeleteByInListAsync(
                    _galveVik2015Context,
                    "[dbo].[ATDocumentArc]",
                    "WorkItemId",
                    wiIds,
                    ct);

                await DeleteByInListAsync(
                    _galveVik2015Context,
                    "[dbo].[ATDocument]",
                    "WorkItemId",
                    wiIds,
                    ct);

                await DeleteByInListAsync(
                    _galveVik2015Context,
                    "[dbo].[ATFieldInstanceDate]",
                    "WorkItemID",
                    wiIds,
                    ct);

                await DeleteByInListAsync(
                    _galveVik2015Context,
                    "[dbo].[ATFieldInstanceNumber]",
                    "WorkItemID",
                    wiIds,
                    ct);

                await DeleteByInListAsync(
                    _galveVik2015Context,
                    "[dbo].[ATFieldInstanceString]",
                    "WorkItemID",
                    wiIds,
                    ct);

                await DeleteByInListAsync(
                    _galveVik2015Context,
                    "[dbo].[ATFieldInstanceOption]",
                    "WorkItemID",
                    wiIds,
                    ct);

                await DeleteByInListAsync(
                    _galveVik2015Context,
                    "[dbo].[ATTrackingRecordArc]",
                    "WorkItemId",
                    wiIds,
                    ct);

                await DeleteByInListAsync(
                    _galveVik2015Context,
                    "[dbo].[ATTrackingRecord]",
                    "WorkItemId",
                    wiIds,
                    ct);

                await DeleteByInListAsync(
                    _galveVik2015Context,
                    "[dbo].[ATWorkItemReferenceArc]",
                    "WorkItemId",
                    wiIds,
                    ct);

                await DeleteByInListAsync(
                    _galveVik2015Context,
                    "[dbo].[ATWorkItemReference]",
                    "WorkItemId",
                    wiIds,
                    ct);

                // REDIRECT rows are kept but detached. Their WORKITEM_ID is compared against
                // string parameters made from the ids, for example 42 becomes "42".
                await ExecuteUpdateInStringListAsync(
                    _galveVik2015Context,
                    @"UPDATE r SET r.WORKITEM_ID = NULL
FROM [dbo].[REDIRECT] r
WHERE r.WORKITEM_ID IN ({0})",
                    wiIds.Select(id => id.ToString()),
                    ct);

                // POSTXML rows are likewise kept, with their WorkItemId nulled instead of the rows
                // being deleted.
                await ExecuteUpdateInListAsync(
                    _galveVik2015Context,
                    @"UPDATE p SET p.WorkItemId = NULL
FROM [dbo].[POSTXML] p
WHERE p.WorkItemId IN ({0})",
                    wiIds,
                    ct);

                await DeleteByInListAsync(
                    _galveVik2015Context,
                    "[dbo].[ATWorkItemArc]",
                    "WorkItemId",
                    wiIds,
                    ct);

                // Only this count is returned. Rows removed from the other tables are not
                // included.
                var deleted = await DeleteByInListAsync(
                    _galveVik2015Context,
                    "[dbo].[ATWorkItem]",
                    "WorkItemId",
                    wiIds,
                    ct);

                await tx.CommitAsync(ct);
                return deleted;
            }
            catch (Exception ex)
            {
                // The rollback undoes every chunked statement above. The error is logged with the
                // full id list and then rethrown with its original stack.
                await tx.RollbackAsync(ct);
                _logger.Error(ex,
                    "DeleteWorkItemsAsync failed for WIs: {Ids}",
                    string.Join(",", wiIds));
                throw;
            }
            finally
            {
                // Runs after both success and failure, so the shared context never keeps change
                // detection disabled.
                _galveVik2015Context.ChangeTracker.AutoDetectChangesEnabled = oldAutoDetect;
            }
        }

        /// <summary>
        /// Deletes rows whose key column matches any id, sending at most 1000 ids per statement,
        /// each as its own int parameter. This stays under SQL Server's limit of 2100 parameters
        /// per request. For 2500 ids, three statements run with 1000, 1000 and 500 parameters, and
        /// the affected counts are summed. An empty id list runs nothing and returns 0.
        /// </summary>
        private static async Task<int> DeleteByInListAsync(
            DbContext db,
            string table,
            string keyColumn,
            IEnumerable<int> ids,
            CancellationToken ct)
        {
            var total = 0;
            const int chunkSize = 1000;

            foreach (var chunk in Chunk(ids, chunkSize))
            {
                var parameters = new List<SqlParameter>();
                var placeholders = new List<string>();
                var i = 0;

                foreach (var v in chunk)
                {
                    // Parameter names restart at @p0 for each chunk, because each chunk is a
                    // separate command.
                    var p = new SqlParameter($"@p{i++}", SqlDbType.Int) { Value = v };
                    parameters.Add(p);
                    placeholders.Add(p.ParameterName);
                }

                // Table and column are placed into the SQL text as given. Only the id values are
                // parameters.
                var sql = $@"
                DELETE FROM {table}
                WHERE {keyColumn} IN ({string.Join(",", placeholders)})
            ";

                // Executes on the context's connection, so it joins the transaction the caller
                // began on this context.
                var n = await db.Database.ExecuteSqlRawAsync(sql, parameters, ct);
                total += n;
            }

            return total;
        }


        /// <summary>
        /// Runs an UPDATE template whose {0} is replaced by a comma-separated list of NVarChar(100)
        /// parameters, 1000 values per statement. string.Format treats any other braces in the
        /// template as format items, so templates must contain only {0}.
        /// </summary>
        private static async Task<int> ExecuteUpdateInStringListAsync(
            DbContext db,
            string templateSqlWithPlaceholder,
            IEnumerable<string> values,
            CancellationToken ct)
        {
            var total = 0;
            const int chunkSize = 1000;

            foreach (var chunk in Chunk(values, chunkSize))
            {
                var parameters = new List<SqlParameter>();
                var placeholders = new List<string>();
                var i = 0;

                foreach (var v in chunk)
                {
                    var p = new SqlParameter($"@p{i++}", SqlDbType.NVarChar, 100) { Value = v };
                    parameters.Add(p);
                    placeholders.Add(p.ParameterName);
                }

                // For a three-value chunk, "IN ({0})" becomes "IN (@p0,@p1,@p2)".
                var finalSql = string.Format(templateSqlWithPlaceholder, string.Join(",", placeholders));
                var n = await db.Database.ExecuteSqlRawAsync(finalSql, parameters, ct);
                total += n;
            }

            return total;
        }

        /// <summary>
        /// Integer counterpart of the string version. It fills the template's {0} with int
        /// parameters in chunks of 1000 and returns the summed affected row count.
        /// </summary>
        private static async Task<int> ExecuteUpdateInListAsync(
            DbContext db,
            string templateSqlWithPlaceholder,
            IEnumerable<int> ids,
            CancellationToken ct)
        {
            var total = 0;
            const int chunkSize = 1000;

            foreach (var chunk in Chunk(ids, chunkSize))
            {
                var parameters = new List<SqlParameter>();
                var placeholders = new List<string>();
                var i = 0;

                foreach (var v in chunk)
                {
                    var p = new SqlParameter($"@p{i++}", SqlDbType.Int) { Value = v };
                    parameters.Add(p);
                    placeholders.Add(p.ParameterName);
                }

                var finalSql = string.Format(templateSqlWithPlaceholder, string.Join(",", placeholders));
                var n = await db.Database.ExecuteSqlRawAsync(finalSql, parameters, ct);
                total += n;
            }

            return total;
        }

        /// <summary>
        /// Splits a sequence lazily into lists of at most size items. 2500 items yield lists of
        /// 1000, 1000 and 500, and an empty source yields nothing.
        /// </summary>
        private static IEnumerable<List<T>> Chunk<T>(
            IEnumerable<T> source,
            int size)
        {
            var bucket = new List<T>(size);

            foreach (var item in source)
            {
                bucket.Add(item);
                if (bucket.Count == size)
                {
                    yield return bucket;
                    // A fresh list is started after each yield, so lists already handed to the
                    // caller are never changed afterwards.
                    bucket = new List<T>(size);
                }
            }

            // The final partial list is emitted only if it holds at least one item, so no empty
            // chunk ever reaches the SQL builders.
            if (bucket.Count > 0)
                yield return bucket;
        }
    }
}
