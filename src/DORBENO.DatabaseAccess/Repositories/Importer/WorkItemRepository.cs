/*
 * Inserts a work item together with its start-event reference, typed folder-field values and
 * documents, as one database transaction. Each call gets its own context from the factory and runs
 * the whole sequence inside a Polly retry policy, with each attempt opening a fresh transaction on
 * that same context. Saves happen in steps so that generated keys (the work item ID, then the
 * document IDs) exist before the rows that point to them are built. A failing attempt rolls back,
 * clears tracked entities and rethrows, so the policy either retries from scratch or passes the
 * exception to the caller.
 */
using DORBENO.Core.Enums;
using DORBENO.Core.Models.Request;
using DORBENO.DatabaseAccess.Helpers;
using DORBENO.DatabaseAccess.Interfaces.Importer;
using DORBENO.DatabaseAccess.FenvozoDataContext;
using DORBENO.DatabaseAccess.FenvozoDataModels;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Update;
using Polly;
using Polly.Retry;
using Serilog;
using Serilog.Context;

namespace DORBENO.DatabaseAccess.Repositories.Importer
{
    public class WorkItemRepository : IWorkItemRepository
    {
        /// <summary>
        /// A context is created per insert call rather than shared, so concurrent imports do not
        /// share one change tracker.
        /// </summary>
        private readonly IDbContextFactory<GalveVik2015Context> _dbContextFactory; 
        private readonly ILogger _logger; 
        private readonly AsyncRetryPolicy _retryPolicy;

        public WorkItemRepository(IDbContextFactory<GalveVik2015Context> contextFactory, ILogger logger)
        {
            _dbContextFactory = contextFactory;
            _logger = logger;
            // Only DbUpdateException and TimeoutException are retried, up to 3 times after the
            // first attempt, waiting 2^n seconds: 2 s, 4 s, then 8 s. Any other exception, such as
            // the missing Start event or a bad Base64 document, fails at once.
            _retryPolicy = Policy.Handle<DbUpdateException>().Or<TimeoutException>().WaitAndRetryAsync(3, retryAttempt => TimeSpan.FromSeconds(Math.Pow(2, retryAttempt)), (exception, timeSpan, retryCount, context) =>
            {
                using (LogContext.PushProperty("LogContext", nameof(WorkItemRepository)))
                {
                    _logger.Error("Retry {RetryCount} due to {ExceptionMessage}", retryCount, exception.Message);
                }
            });
        }

        public async Task InsertWorkItemAsync(CreateWorkItemRequest request, string createdBy)
        {
            // The context outlives every retry attempt, which is why the catch block below must
            // clear its change tracker.
            await using var context = await _dbContextFactory.CreateDbContextAsync();

            using (LogContext.PushProperty("LogContext", nameof(WorkItemRepository)))
            {
                await _retryPolicy.ExecuteAsync(async () =>
                {
                    // Each attempt gets its own transaction, so a rollback only undoes that
                    // attempt's saves.
                    await using var transaction = await context.Database.BeginTransactionAsync();
                    try
                    {
                        _logger.Information("Starting to create work item: {WorkItemName}", request.WorkItemName);

                        // Create the WorkItem
                        var workItem = new AtworkItem
                        {
                            WorkItemName = request.WorkItemName,
                            Created = DateTime.UtcNow,
                            Creator = createdBy,
                            Priority = 50,
                            ProcessId = request.ProcessId,
                            Expired = 0
                        };

                        context.AtworkItems.Add(workItem);
                        // Saving here makes the database assign WorkItemId, which the reference,
                        // field and document rows below all need.
                        await context.SaveChangesAsync();

                        // Get EventID for Start event
                        var eventDefinition = await context.AteventDefinitions
                            .FirstOrDefaultAsync(e => e.ProcessId == request.ProcessId && e.EventName == "Start");
                            
                        // With no Start event, the throw rolls back the work item already saved
                        // above; the exception is not one the policy retries.
                        if (eventDefinition == null)
                        {
                            _logger.Warning("No matching event definition found for ProcessId: {ProcessId}", request.ProcessId);
                            throw new InvalidOperationException($"Event definition not found for ProcessId: {request.ProcessId}");
                        }

                        // Create the WorkItemReference
                        var workItemReference = new AtworkItemReference
                        {
                            WorkItemId = workItem.WorkItemId,
                            Expired = 0,
                            Status = 0,
                            EventId = eventDefinition.EventId,
                            ServerRequest = (int)ServerRequest.NewWorkItem,
                            ServerRequestParam = request.ProcessId
                        };
                        context.AtworkItemReferences.Add(workItemReference);
                        await context.SaveChangesAsync();

                        // Create folder fields
                        foreach (var folderField in request.FolderFields ?? Enumerable.Empty<CreateFolderFieldValueRequest>())
                        {
                            // A failure on one folder field is logged and skipped without failing
                            // the work item. For example, a Number field with value "abc" makes
                            // decimal.Parse throw, so nothing is added for it and the loop moves
                            // on.
                            try
                            {
                                switch (folderField.FolderFieldType)
                                {
                                    case FieldInstanceType.Number:
                                        // decimal.Parse and DateTime.Parse below use the current
                                        // culture, so a value such as "1,5" is read differently
                                        // depending on the server's settings.
                                        var numberField = new AtfieldInstanceNumber
                                        {
                                            FieldId = folderField.FolderFieldId,
                                            FieldName = folderField?.FolderFieldName,
                                            FieldValue = decimal.Parse(folderField.FolderFieldValue),
                                            WorkItemId = workItem.WorkItemId
                                        };
                                        context.AtfieldInstanceNumbers.Add(numberField);
                                        break;
                                    case FieldInstanceType.Date:
                                        var dateField = new AtfieldInstanceDate
                                        {
                                            FieldId = folderField.FolderFieldId,
                                            FieldName = folderField.FolderFieldName,
                                            FieldValue = DateTime.Parse(folderField.FolderFieldValue),
                                            WorkItemId = workItem.WorkItemId
                                        };
                                        context.AtfieldInstanceDates.Add(dateField);
                                        break;
                                    case FieldInstanceType.String:
                                        var stringField = new AtfieldInstanceString
                                        {
                                            FieldId = folderField.FolderFieldId,
                                            FieldName = folderField.FolderFieldName,
                                            FieldValue = folderField.FolderFieldValue,
                                            WorkItemId = workItem.WorkItemId
                                        };
                                        context.AtfieldInstanceStrings.Add(stringField);
                                        break;
                                    default:
                                        // An unknown field type lands in the catch above, so it is
                                        // logged and skipped like a parse error.
                                        throw new ArgumentOutOfRangeException(nameof(folderField.FolderFieldType), folderField.FolderFieldType, null);
                                }
                            }
                            catch (Exception ex)
                            {
                                _logger.Error(ex, "Could not add folder field: {id}, {Name}, {Value}", folderField.FolderFieldId, folderField.FolderFieldName, folderField.FolderFieldValue);
                            }
                        }

                        // After adding all folder fields
                        context.SaveChanges();

                        // Create documents
                        var documentEntities = (request.Documents ?? Enumerable.Empty<CreateDocumentRequest>()).Select(document => new Atdocument
                        {
                            DocumentName = document.DocumentName,
                            Document = Convert.FromBase64String(document.DocumentFile ?? throw new InvalidOperationException("DocumentFile is null")),
                            WorkItemId = workItem.WorkItemId,
                            CabinetId = document.DocumentTemplateId,
                            UserName = createdBy,
                            ReviewStatusId = 1,
                            LastModified = DateTime.UtcNow,
                            DisplayOrder = document.DisplayOrder ?? 1
                        }).ToList();

                        // The list was materialized with ToList, so these same instances receive
                        // their generated DocumentId after the next save, and their order matches
                        // request.Documents.
                        context.Atdocuments.AddRange(documentEntities);
                        await context.SaveChangesAsync();

                        if (request.Documents != null)
                        {
                            foreach (var document in request.Documents)
                            {
                                // One lookup per document; the cabinet's name selects the template
                                // table for the document's field values.
                                var cabinet = await context.AtdocumentCabinets
                                    .FirstOrDefaultAsync(c => c.CabinetId == document.DocumentTemplateId);

                                // A document whose template ID matches no cabinet keeps its
                                // Atdocument row but gets no template record.
                                if (cabinet != null)
                                {
                                    var documentTemplateName = cabinet.CabinetName;
                                    // The request's position maps to the entity built from it,
                                    // because Select kept the order: the third request document,
                                    // for example, reads documentEntities[2].
                                    var documentId = documentEntities[request.Documents.IndexOf(document)].DocumentId;

                                    // The helper receives this context and an empty field sequence
                                    // when DocumentFields is null.
                                    await DocumentTemplateDefTableHelper.InsertRecordIntoTemplateTableAsync(documentTemplateName, documentId, document.DocumentFields ?? Enumerable.Empty<UpdateDocumentFieldRequest>(), context);
                                }
                            }
                        }

                        // Nothing is committed until the work item, reference, fields, documents
                        // and template records have all been written.
                        await transaction.CommitAsync();

                        _logger.Information("Successfully created work item: {WorkItemName}", request.WorkItemName);
                    }
                    catch (Exception ex)
                    {
                        await transaction.RollbackAsync();
                        // a retry starts again from new entities: drop the ones this attempt added to the context
                        context.ChangeTracker.Clear();
                        _logger.Error(ex, "Failed to create work item: {WorkItemName}", request.WorkItemName);
                        // Rethrowing hands the exception back to the retry policy; after the last
                        // retry, or for a type it does not handle, it reaches the caller.
                        throw;
                    }
                });
            }
        }
    }
}
