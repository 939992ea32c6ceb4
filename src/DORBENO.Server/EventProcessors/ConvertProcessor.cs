/*
 * Runs a convert event for one work item inside a single SQL transaction. It reads the template
 * ids linked to the current event, loads their convert definitions and takes the work item's
 * stored documents as the starting result set. For each definition it converts the matching
 * original documents, then optionally prepends a cover sheet, merges the results and either
 * replaces or keeps the source documents. Finally it deletes originals that dropped out of the
 * set, inserts new ones and moves the work item reference on to the next event. Any exception
 * rolls the whole transaction back.
 */
#nullable disable
using DORBENO.Core.Enums;
using DORBENO.Server.DataAccess;
using DORBENO.Server.Models.DocumentConversion;
using DORBENO.Server.Models.Export;
using DORBENO.Server.Utils;
using DORBENO.Server.Utils.Converter;
using DORBENO.Server.Utils.Merger;

namespace DORBENO.Server.EventProcessors
{
    /// <summary>
    /// Event processor for conversion steps; it uses the logger, configuration and ConnectionString
    /// supplied through the base EventProcessor.
    /// </summary>
    public class ConvertProcessor : EventProcessor
    {
        public ConvertProcessor(Serilog.ILogger logger, Microsoft.Extensions.Configuration.IConfiguration configuration)
            : base(logger, configuration) { }
        
        /// <summary>
        /// Returns true on every path that completes, including the early exits when nothing is
        /// configured or found. Failures surface as an InvalidOperationException wrapping the
        /// original error, never as false. processId is used only to load folder fields for the
        /// cover sheet.
        /// </summary>
        public override async Task<bool> ProcessEventAsync(DORBENO.Core.Models.Processing.EventModel eventData, int processId)
        {
            Logger.Information("Starting convert event processing for WorkItemId: {WorkItemId}, EventId: {EventId}", 
                eventData.WorkItemId, eventData.CurrentEventId);
            
            // Accumulates the final document set that gets persisted. It starts as the originals
            // and is reshaped by each definition in turn.
            List<ATDocument> resultDocuments = new List<ATDocument>();

            using (Microsoft.Data.SqlClient.SqlConnection sqlConnection = new(this.ConnectionString))
            {
                await sqlConnection.OpenAsync();
                // Every read, delete, insert and work item update below shares this transaction,
                // so a failure at any step leaves the database as it was before the event.
                using (Microsoft.Data.SqlClient.SqlTransaction transaction = sqlConnection.BeginTransaction())
                {
                    try
                    {
                        Logger.Debug("Retrieving convert event templates for EventId: {EventId}", eventData.CurrentEventId);

                        // An event can map to several templates, so this may return many rows;
                        // each TemplateId is collected below.
                        Microsoft.Data.SqlClient.SqlCommand cmd = new Microsoft.Data.SqlClient.SqlCommand("SELECT TemplateId FROM ATConvertEvent WHERE EventId = @currentEventId", sqlConnection, transaction);
                        cmd.Parameters.AddWithValue("@currentEventId", eventData.CurrentEventId);
                        Microsoft.Data.SqlClient.SqlDataAdapter adapter = new Microsoft.Data.SqlClient.SqlDataAdapter(cmd);
                        System.Data.DataSet ds = new System.Data.DataSet();
                        adapter.Fill(ds);

                        // With no templates the event is treated as a no-op, but the work item is
                        // still advanced to the next event so it does not stall here.
                        if (ds.Tables[0].Rows.Count == 0)
                        {
                            Logger.Warning("No convert event templates found for EventId: {EventId}, updating work item reference", 
                                eventData.CurrentEventId);
                            await UpdateWorkItemReference(sqlConnection, transaction, eventData);
                            await transaction.CommitAsync();
                            return true;
                        }

                        List<int> templateIds = new List<int>();
                        foreach (System.Data.DataRow row in ds.Tables[0].Rows)
                        {
                            templateIds.Add(Convert.ToInt32(row["TemplateId"]));
                        }

                        Logger.Information("Found {TemplateCount} convert templates: [{Templates}]", 
                            templateIds.Count, string.Join(", ", templateIds));

                        // The repository decides the order of the definitions. That order is the
                        // order in which definitions are applied and their output appended to
                        // resultDocuments.
                        List<ATConvertDefinition> convertDefinitions = DataAccess.DefinitionRepository.GetConvertDefinitionsOrdered(
                            sqlConnection, templateIds, transaction);

                        if (convertDefinitions.Count == 0)
                        {
                            Logger.Warning("No convert definitions found for templates, updating work item reference");
                            await UpdateWorkItemReference(sqlConnection, transaction, eventData);
                            await transaction.CommitAsync();
                            return true;
                        }

                        Logger.Debug("Retrieved {DefinitionCount} convert definitions", convertDefinitions.Count);

                        // Tomamos los documentos originales del WorkItem
                        List<ATDocument> originalDocuments = DocumentRepository.GetDocuments(sqlConnection, eventData.WorkItemId, transaction);
                        // Definitions always filter and convert from this original list, never
                        // from resultDocuments. The output of one definition is therefore never
                        // the input of another.
                        if (originalDocuments.Count == 0)
                        {
                            Logger.Warning("No documents found for WorkItemId: {WorkItemId}, updating work item reference", 
                                eventData.WorkItemId);
                            await UpdateWorkItemReference(sqlConnection, transaction, eventData);
                            await transaction.CommitAsync();
                            return true;
                        }

                        Logger.Information("Found {DocumentCount} original documents for WorkItemId: {WorkItemId}", 
                            originalDocuments.Count, eventData.WorkItemId);

                        // Starting point for the result set. Originals stay in it unless a
                        // definition with ReplaceDocument removes them.
                        resultDocuments.AddRange(originalDocuments);

                        // Preparamos cover sheet data si corresponde
                        CoverSheetTemplateData templateData = new CoverSheetTemplateData();
                        // The template data is built once and shared by every definition. Folder
                        // fields are loaded only if at least one definition asks for a cover
                        // sheet; otherwise the empty default object is left in place.
                        if (convertDefinitions.Any(cDefinition => cDefinition.ApplyCoverSheet))
                        {
                            Logger.Debug("Preparing cover sheet template data for WorkItemId: {WorkItemId}", eventData.WorkItemId);
                            templateData = new CoverSheetTemplateData()
                            {
                                WorkItemId = eventData.WorkItemId,
                                WorkItemName = eventData.WorkItemName,
                                FolderFields = FolderFieldRepository.GetFolderFields(sqlConnection, eventData.WorkItemId, processId, transaction)
                            };
                        }

                        // Iteramos por cada definición y aplicamos las transformaciones seleccionadas
                        foreach (var convertDefinition in convertDefinitions)
                        {
                            Logger.Debug("Processing convert definition - SourceType: {SourceType}, TargetType: {TargetType}, ApplyCoverSheet: {ApplyCoverSheet}, ApplyMergeDocs: {ApplyMergeDocs}, ReplaceDocument: {ReplaceDocument}",
                                convertDefinition.SourceDocType, convertDefinition.ExportDocType,
                                convertDefinition.ApplyCoverSheet, convertDefinition.ApplyMergeDocs, convertDefinition.ReplaceDocument);

                            // Filtramos documentos según el tipo origen si está definido
                            List<ATDocument> documentsToProcess;
                            // An empty SourceDocType means every original document with content is
                            // a candidate for this definition.
                            if (string.IsNullOrEmpty(convertDefinition.SourceDocType))
                            {
                                Logger.Debug("Source document type is null, processing all documents");
                                // Documents without file content are excluded, because there is
                                // nothing to hand to the converter.
                                documentsToProcess = originalDocuments.Where(doc => doc.File != null).ToList();
                            }
                            else
                            {
                                Logger.Debug("Filtering documents by source type: {SourceType}", convertDefinition.SourceDocType);
                                // The match is on the end of the document name, ignoring case. For
                                // example, SourceDocType "pdf" selects "Invoice.PDF".
                                documentsToProcess = originalDocuments.Where(doc => 
                                    doc.File != null && doc.Name.EndsWith(convertDefinition.SourceDocType, StringComparison.OrdinalIgnoreCase)).ToList();
                            }

                            // A definition with no matching documents is skipped entirely: no
                            // cover sheet, merge or replacement is applied for it.
                            if (documentsToProcess.Count == 0)
                            {
                                Logger.Debug("No documents found matching source type filter, skipping definition");
                                continue;
                            }

                            Logger.Information("Processing {DocumentCount} documents with convert definition", documentsToProcess.Count);

                            // Convertimos los documentos
                            List<ATDocument> convertedDocuments = new List<ATDocument>();
                            // Pairs each source with its converted result, so the ReplaceDocument
                            // step knows which originals to remove even after the converted list
                            // has been merged into one.
                            List<(ATDocument originalDoc, ATDocument convertedDoc)> successfullyConvertedDocuments = new List<(ATDocument, ATDocument)>();
                            
                            foreach (var doc in documentsToProcess)
                            {
                                Logger.Debug("Converting document: {DocumentName}", doc.Name);

                                // Without a SourceDocType, the extension is taken from the name
                                // without its dot and without case change ("Scan.TIF" gives
                                // "TIF"). Otherwise the configured type is lower-cased.
                                string sourceExt = string.IsNullOrEmpty(convertDefinition.SourceDocType) ? Path.GetExtension(doc.Name)?.TrimStart('.') : convertDefinition.SourceDocType.ToLowerInvariant();
                                string targetExt = convertDefinition.ExportDocType?.ToLowerInvariant();

                                // A converter is chosen per document, because with no
                                // SourceDocType each document can have a different source
                                // extension.
                                IFileConverter converter = ConverterFactory.CreateConverter(sourceExt, targetExt);
                                // A missing converter skips only this document; the other
                                // documents and the definition continue.
                                if (converter == null)
                                {
                                    Logger.Warning("No converter available for {SourceExt} to {TargetExt}, skipping document: {DocumentName}", 
                                        sourceExt, targetExt, doc.Name);
                                    continue;
                                }

                                try
                                {
                                    // The conversion is awaited synchronously. Id is not assigned
                                    // here, so the new document keeps ATDocument's default Id;
                                    // SaveDocumentsToDatabase inserts only documents whose Id is
                                    // 0. The name keeps its base and takes the export type as
                                    // extension, so "a.docx" with "pdf" becomes "a.pdf".
                                    ATDocument convertedDoc = new ATDocument()
                                    {
                                        File = converter.ConvertAsync(doc.File).GetAwaiter().GetResult(),
                                        Name = Path.ChangeExtension(doc.Name, convertDefinition.ExportDocType),
                                        WorkItemId = eventData.WorkItemId,
                                        CabinetId = doc.CabinetId,
                                        CabinetName = doc.CabinetName,
                                        DisplayOrder = doc.DisplayOrder,
                                    };

                                    // A null or zero-length result is logged and dropped rather
                                    // than treated as an error. Such a document is not counted as
                                    // converted and so is never replaced.
                                    if (convertedDoc.File != null && convertedDoc.File.Length > 0)
                                    {
                                        Logger.Debug("Successfully converted document: {OriginalName} -> {ConvertedName} ({Size} bytes)", 
                                            doc.Name, convertedDoc.Name, convertedDoc.File.Length);
                                        convertedDocuments.Add(convertedDoc);
                                        successfullyConvertedDocuments.Add((doc, convertedDoc)); // Track successful conversions
                                    }
                                    else
                                    {
                                        Logger.Warning("Document conversion resulted in empty file: {DocumentName}", doc.Name);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    Logger.Error(ex, "Failed to convert document: {DocumentName}", doc.Name);
                                    // Rethrowing lets the outer catch roll back the transaction;
                                    // one failed conversion aborts the whole event.
                                    throw;
                                }
                            }

                            // When nothing converted, the definition's cover, merge and replace
                            // steps are skipped, so no original is removed for it.
                            if (convertedDocuments.Count == 0)
                            {
                                Logger.Debug("No documents were successfully converted for this definition, skipping");
                                continue;
                            }

                            Logger.Information("Successfully converted {ConvertedCount} out of {TotalCount} documents",
                                convertedDocuments.Count, documentsToProcess.Count);

                            // Cover sheet
                            if (convertDefinition.ApplyCoverSheet)
                            {
                                Logger.Debug("Applying cover sheet to {DocumentCount} converted documents", convertedDocuments.Count);
                                // BarcodeFont is written onto the shared template data, so each
                                // definition's font overwrites the previous one before its cover
                                // sheet is rendered.
                                templateData.BarcodeFont = convertDefinition.BarcodeFont;

                                // The cover template is read from the Assets folder under the
                                // application's base directory.
                                string templatePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Assets", "CoverSheet.docx");
                                // The cover sheet is produced as Word and then converted to the
                                // export type, so it can be merged with the converted documents.
                                IFileConverter coverWordConverter = ConverterFactory.CreateConverter("docx", convertDefinition.ExportDocType);
                                IFileMerger merger = MergeFactory.CreateMerger(convertDefinition.ExportDocType);

                                // If either the converter or the merger is missing, the documents
                                // continue without a cover sheet and the definition is not
                                // aborted.
                                if (coverWordConverter != null && merger != null)
                                {
                                    // The cover sheet is generated once per definition and reused
                                    // for every converted document in it.
                                    byte[] coverSheetWord = CoverSheetProcessor.ProcessTemplateAsync(templatePath, templateData).GetAwaiter().GetResult();
                                    byte[] coverSheetConverted = coverWordConverter.ConvertAsync(coverSheetWord).GetAwaiter().GetResult();

                                    // Prepend cover sheet a cada documento convertido
                                    for (int i = 0; i < convertedDocuments.Count; i++)
                                    {
                                        if (convertedDocuments[i].File != null && convertedDocuments[i].File.Length > 0)
                                        {
                                            // The cover goes first. For documents A and B this
                                            // yields [cover, A] and [cover, B], and after a merge
                                            // the combined file holds one cover before each part.
                                            convertedDocuments[i].File = merger.Merge([coverSheetConverted, convertedDocuments[i].File]);
                                        }
                                    }
                                    
                                    Logger.Information("Successfully applied cover sheet to {DocumentCount} documents", convertedDocuments.Count);
                                }
                                else
                                {
                                    Logger.Warning("Cover sheet converter or merger not available for type: {ExportType}", convertDefinition.ExportDocType);
                                }
                            }

                            // Merge
                            if (convertDefinition.ApplyMergeDocs && convertedDocuments.Count > 1)
                            {
                                // Merging needs at least two converted documents; a single result
                                // is kept as it is. Because the cover step runs first, each merged
                                // part keeps its own cover.
                                Logger.Debug("Merging {DocumentCount} documents with merge order: {MergeOrder}", 
                                    convertedDocuments.Count, convertDefinition.MergeOrder);

                                IFileMerger merger = MergeFactory.CreateMerger(convertDefinition.ExportDocType);
                                if (merger != null)
                                {
                                    // Only the merge sequence depends on MergeOrder. The merged
                                    // document's cabinet and display order come from the unordered
                                    // list.
                                    List<ATDocument> orderedDocuments = ApplyMergeOrder(convertedDocuments, convertDefinition.MergeOrder);

                                    byte[][] filesToMerge = [.. orderedDocuments.Select(doc => doc.File)];
                                    byte[] mergedDocument = merger.Merge(filesToMerge);

                                    // For a work item named "Claim42" exporting "pdf", the name is
                                    // "Merged_Claim42.pdf". Cabinet data comes from the first
                                    // converted document. Min over the nullable DisplayOrder
                                    // ignores nulls and gives null only when every value is null.
                                    ATDocument mergedATDocument = new ATDocument()
                                    {
                                        File = mergedDocument,
                                        Name = "Merged_" + eventData.WorkItemName + "." + convertDefinition.ExportDocType,
                                        WorkItemId = eventData.WorkItemId,
                                        CabinetId = convertedDocuments.FirstOrDefault()?.CabinetId ?? 0,
                                        CabinetName = convertedDocuments.FirstOrDefault()?.CabinetName,
                                        DisplayOrder = convertedDocuments.Min(d => d.DisplayOrder)
                                    };

                                    // From here on, this definition contributes only the merged
                                    // document to the result set.
                                    convertedDocuments = new List<ATDocument> { mergedATDocument };
                                    Logger.Information("Successfully merged {DocumentCount} documents into: {MergedName}", 
                                        orderedDocuments.Count, mergedATDocument.Name);
                                }
                                else
                                {
                                    Logger.Warning("Merger not available for type: {ExportType}, skipping merge", convertDefinition.ExportDocType);
                                }
                            }

                            // Replace vs preserve
                            if (convertDefinition.ReplaceDocument)
                            {
                                Logger.Debug("Replacing original documents with converted versions");
                                // Uses the sources of successful conversions, so after a merge
                                // every merged source is removed and only the single merged
                                // document is added in their place.
                                HashSet<int> convertedSourceDocumentIds = [.. successfullyConvertedDocuments.Select(x => x.originalDoc.Id)];
                                // Ids are matched against the current result set. An original
                                // already removed by an earlier definition simply adds nothing to
                                // the count.
                                int removedCount = resultDocuments.RemoveAll(d => convertedSourceDocumentIds.Contains(d.Id));
                                Logger.Debug("Removed {RemovedCount} original documents", removedCount);
                                resultDocuments.AddRange(convertedDocuments);
                            }
                            else
                            {
                                Logger.Debug("Preserving original documents and adding converted versions");
                                // Originals stay, so they are neither deleted nor rewritten when
                                // saving; only the converted documents are new rows.
                                resultDocuments.AddRange(convertedDocuments);
                            }
                        }

                        Logger.Debug("Saving {TotalDocuments} documents to database (originally had {OriginalCount})",
                            resultDocuments.Count, originalDocuments.Count);

                        // Guardar: insertar nuevos y borrar reemplazados removidos
                        SaveDocumentsToDatabase(sqlConnection, transaction, resultDocuments, originalDocuments);
                       
                        Logger.Debug("Updating work item reference for EventId: {NextEventId}", eventData.NextEventId);

                        // Avanzar al siguiente evento
                        using (Microsoft.Data.SqlClient.SqlCommand cmd2 = new Microsoft.Data.SqlClient.SqlCommand(@"
                Update ATWorkItemReference
                SET EventID = @eventId,
                    PendEventId = 0,
                    PendQueueId = null,
                    PendExpirationTime = NULL,
                    ServerRequest = @serverRequest,
                    ServerRequestParam = NULL,
                    LastActionDate = @lastActionDate
                WHERE WorkItemID = @workItemId", sqlConnection, transaction))
                        {
                            // Moves the work item to NextEventId, clears its pending event, queue
                            // and expiration fields, and flags it with ForwardExistingWorkItem, in
                            // the same way as UpdateWorkItemReference.
                            cmd2.Parameters.AddWithValue("@eventId", eventData.NextEventId);
                            cmd2.Parameters.AddWithValue("@workItemId", eventData.WorkItemId);
                            cmd2.Parameters.AddWithValue("@serverRequest", (int)ServerRequest.ForwardExistingWorkItem);
                            // DateTime.Now is local server time, not UTC.
                            cmd2.Parameters.AddWithValue("@lastActionDate", DateTime.Now);
                            await cmd2.ExecuteNonQueryAsync();
                        }

                        // Runs the same update through the helper before the commit.
                        await UpdateWorkItemReference(sqlConnection, transaction, eventData);
                        await transaction.CommitAsync();
                        Logger.Information("Successfully completed convert event processing for WorkItemId: {WorkItemId}, processed {DocumentCount} documents", 
                            eventData.WorkItemId, resultDocuments.Count);
                        return true;
                    }
                    catch (Exception ex)
                    {
                        // The rollback runs before logging and wrapping. The original exception is
                        // kept as the inner exception for callers.
                        await transaction.RollbackAsync();
                        Logger.Error(ex, "Error processing convert event for WorkItemId: {WorkItemId}, EventId: {EventId}", 
                            eventData.WorkItemId, eventData.CurrentEventId);
                        throw new InvalidOperationException("Error processing convert event: " + ex.Message, ex);
                    }
                }
            }
        }

        // ===================== Helpers =====================

        private static List<ATDocument> ApplyMergeOrder(List<ATDocument> documents, Enums.MergeOrder mergeOrder)
        {
            // Documents without DisplayOrder sort last in both directions (MaxValue ascending,
            // MinValue descending), and ties fall back to Id. For example, orders 2, null and 1
            // ascending give 1, 2, null. Any other MergeOrder returns the list unchanged.
            return mergeOrder switch
            {
                Enums.MergeOrder.DocumentNameAsc => [.. documents.OrderBy(doc => doc.Name)],
                Enums.MergeOrder.DocumentNameDesc => [.. documents.OrderByDescending(doc => doc.Name)],
                Enums.MergeOrder.DocumentOrderAsc => [.. documents.OrderBy(doc => doc.DisplayOrder ?? int.MaxValue).ThenBy(doc => doc.Id)],
                Enums.MergeOrder.DocumentOrderDesc => [.. documents.OrderByDescending(doc => doc.DisplayOrder ?? int.MinValue).ThenByDescending(doc => doc.Id)],
                _ => documents
            };
        }

        /// <summary>
        /// Persists the difference between originals and results. Originals absent from the results
        /// are deleted and results with Id 0 are inserted; retained originals are left untouched.
        /// Example: originals 5 and 7, with 5 replaced by a converted copy, give a delete of 5 and
        /// one insert.
        /// </summary>
        private static void SaveDocumentsToDatabase(
            Microsoft.Data.SqlClient.SqlConnection sqlConnection,
            Microsoft.Data.SqlClient.SqlTransaction transaction,
            List<ATDocument> resultDocuments,
            List<ATDocument> originalDocuments)
        {
            // 1) Documentos originales que quedaron fuera y ya existen en BD
            List<ATDocument> replacedOriginals = originalDocuments
                .Where(orig => !resultDocuments.Any(result => result.Id == orig.Id && result.Id > 0))
                .ToList();

            // When no original was replaced, no delete statement is issued.
            if (replacedOriginals.Count > 0)
            {
                // Joining the ids gives a list such as "5,7", producing DELETE … IN (5,7) as one
                // statement for all removed originals.
                string idList = string.Join(",", replacedOriginals.Select(d => d.Id));
                string deleteSql = $"DELETE FROM ATDocument WHERE DocumentId IN ({idList})";
                using var cmdDelete = new Microsoft.Data.SqlClient.SqlCommand(deleteSql, sqlConnection, transaction);
                cmdDelete.ExecuteNonQuery();
            }

            // 2) Insertar los nuevos (Id == 0)
            foreach (var atDocument in resultDocuments.Where(d => d.Id == 0))
            {
                // Each new document is inserted with its own parameterized command, inside the
                // caller's transaction.
                string insertSql = @"
            INSERT INTO ATDocument (DocumentName, ReviewStatusId, ReviewNumber, CabinetId, WorkItemId, 
                                   DocumentSize, DisplayOrder, Document, DocumentLink, UserName, SignedBy, LastModified)
            VALUES (@documentName, @reviewStatusId, @reviewNumber, @cabinetId, @workItemId, 
                   @documentSize, @displayOrder, @document, @documentLink, @userName, @signedBy, @lastModified)";

                using var cmd = new Microsoft.Data.SqlClient.SqlCommand(insertSql, sqlConnection, transaction);
                cmd.Parameters.AddWithValue("@documentName", atDocument.Name ?? (object)DBNull.Value);
                // Review status and review number are fixed at 1 for every inserted document, and
                // the user name is fixed as "PDAdmin".
                cmd.Parameters.AddWithValue("@reviewStatusId", 1);
                cmd.Parameters.AddWithValue("@reviewNumber", 1);
                cmd.Parameters.AddWithValue("@cabinetId", atDocument.CabinetId);
                cmd.Parameters.AddWithValue("@workItemId", atDocument.WorkItemId);
                // The stored size is the byte length of the file, or 0 when there is no content.
                cmd.Parameters.AddWithValue("@documentSize", atDocument.File?.Length ?? 0);
                cmd.Parameters.AddWithValue("@displayOrder", atDocument.DisplayOrder.HasValue ? atDocument.DisplayOrder.Value : (object)DBNull.Value);
                cmd.Parameters.AddWithValue("@document", atDocument.File ?? (object)DBNull.Value);
                cmd.Parameters.AddWithValue("@documentLink", DBNull.Value);
                cmd.Parameters.AddWithValue("@userName", "PDAdmin");
                cmd.Parameters.AddWithValue("@signedBy", DBNull.Value);
                cmd.Parameters.AddWithValue("@lastModified", DateTime.Now);

                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Advances the work item to NextEventId and clears its pending fields. It is used on each
        /// early exit and again after a successful conversion, always inside the caller's
        /// transaction.
        /// </summary>
        private static async Task UpdateWorkItemReference(
            Microsoft.Data.SqlClient.SqlConnection sqlConnection, 
            Microsoft.Data.SqlClient.SqlTransaction transaction,
            DORBENO.Core.Models.Processing.EventModel eventData)
        {
            using (Microsoft.Data.SqlClient.SqlCommand cmd = new Microsoft.Data.SqlClient.SqlCommand(@"
                    Update ATWorkItemReference 
                    SET EventID = @eventId,
                        PendEventId = 0, 
                        PendQueueId = null, 
                        PendExpirationTime = NULL, 
                        ServerRequest = @serverRequest,
                        ServerRequestParam = NULL, 
                        LastActionDate = @lastActionDate
                    WHERE WorkItemID = @workItemId", sqlConnection, transaction))
            {
                cmd.Parameters.AddWithValue("@eventId", eventData.NextEventId);
                cmd.Parameters.AddWithValue("@workItemId", eventData.WorkItemId);
                cmd.Parameters.AddWithValue("@serverRequest", (int)ServerRequest.ForwardExistingWorkItem);
                cmd.Parameters.AddWithValue("@lastActionDate", DateTime.Now);
                await cmd.ExecuteNonQueryAsync();
            }
        }
    }
}
