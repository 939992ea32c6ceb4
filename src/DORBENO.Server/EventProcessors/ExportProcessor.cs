/*
 * Exports a work item's stored documents to the file locations set up for its current export
 * event, then moves the work item to eventData.NextEventId. It reads, in turn, the documents and
 * process name, the event's template IDs, the definitions for those templates and each
 * definition's location names. An empty result at any of these stages skips the export, advances
 * the work item and returns true. Each definition that has locations writes its matching documents
 * into location/process/work-item folders, plus an optional done-flag file. Any exception is
 * logged and reported as false rather than thrown.
 */
using System.Data;
using DORBENO.Core.Models.Processing;
using DORBENO.Server.DataAccess;
using DORBENO.Server.Models.Export;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Configuration;
using Serilog;
using static DORBENO.Server.StoreTypes;

namespace DORBENO.Server.EventProcessors;

public class ExportProcessor(ILogger logger, IConfiguration configuration)
    : EventProcessor(logger, configuration)
{
    
    public override async Task<bool> ProcessEventAsync(EventModel eventData, int processId)
    {
        Logger.Information("Starting export process for WorkItemId: {WorkItemId}, ProcessId: {ProcessId}, EventId: {EventId}", 
            eventData.WorkItemId, processId, eventData.CurrentEventId);
            
        // Unlike the decision processor, failures here never reach the caller as exceptions, not
        // even a failure to open the connection; the whole body sits inside the catch that returns
        // false.
        try
        {
            await using SqlConnection sqlConnection = new(ConnectionString);
            await sqlConnection.OpenAsync();
            Logger.Debug("Database connection opened for export processing");

            // Fetch documents to export
            Logger.Debug("Retrieving documents and work item information for WorkItemId: {WorkItemId}", eventData.WorkItemId);
            
            // The batch returns two result sets, which Fill loads as Tables[0] with the documents
            // and Tables[1] with the work item and process names; the code below relies on that
            // order.
            string queryDoc = """
                                  SELECT DocumentId, DocumentName, Document
                                  FROM ATDocument
                                  Where ATDocument.WorkItemId = @workItemId;

                                  SELECT ATWorkItem.WorkItemName, ATProcessDefinition.ProcessName
                                  FROM ATWorkItem
                                  JOIN ATProcessDefinition ON ATWorkItem.ProcessID = ATProcessDefinition.ProcessID
                                  WHERE WorkItemId = @workItemId;
                              """;

            await using var cmdDoc = new SqlCommand(queryDoc, sqlConnection);
            cmdDoc.Parameters.AddWithValue("@workItemId", eventData.WorkItemId);
            using SqlDataAdapter da = new SqlDataAdapter(cmdDoc);
            var dataSet = new DataSet();
            da.Fill(dataSet);

            // A work item with no documents still advances to the next event, so it does not stay
            // on the export step.
            if (dataSet.Tables[0].Rows.Count == 0)
            {
                Logger.Warning("No documents found to export for WorkItemId: {WorkItemId}, updating work item reference", eventData.WorkItemId);
                await UpdateWorkItemReference(sqlConnection, eventData);
                return true;
            }

            Logger.Information("Found {DocumentCount} documents to export for WorkItemId: {WorkItemId}", 
                dataSet.Tables[0].Rows.Count, eventData.WorkItemId);

            var outputDocuments = new List<ATDocument>();

            foreach (DataRow row in dataSet.Tables[0].Rows)
            {
                // The direct casts need DocumentId to be an int column; a NULL Document becomes a
                // null File through the as cast, and the filters below drop such documents instead
                // of writing them.
                ATDocument outputDoc = new ATDocument
                {
                    Id = (int)row["DocumentId"],
                    Name = row["DocumentName"].ToString()!,
                    WorkItemId = eventData.WorkItemId,
                    File = row["Document"] as byte[],
                };
                outputDocuments.Add(outputDoc);
                Logger.Debug("Loaded document for export: {DocumentName} (Id: {DocumentId}, Size: {Size} bytes)", 
                    outputDoc.Name, outputDoc.Id, outputDoc.File?.Length ?? 0);
            }

            // The process name becomes a folder level in every target path; if the work item row
            // is missing, Rows[0] throws and the method returns false.
            var processName = dataSet.Tables[1].Rows[0]["ProcessName"].ToString()!;
            Logger.Debug("Process name for export: {ProcessName}", processName);

            // Fetch export templates and export definitions
            Logger.Debug("Retrieving export event templates for EventId: {EventId}", eventData.CurrentEventId);
            
            string queryTemplate = "Select TemplateId from ATExportEvent where EventId = @currentEventId";
            await using var cmdTemplate = new SqlCommand(queryTemplate, sqlConnection);
            cmdTemplate.Parameters.AddWithValue("@currentEventId", eventData.CurrentEventId);
            using var daTemplate = new SqlDataAdapter(cmdTemplate);
            var templateDataSet = new DataSet();
            daTemplate.Fill(templateDataSet);

            // No templates linked to this event means there is nothing to export, so the work item
            // advances.
            if (templateDataSet.Tables[0].Rows.Count == 0)
            {
                await UpdateWorkItemReference(sqlConnection, eventData);
                Logger.Warning("No export templates found for EventId: {EventId}, updating work item reference", eventData.CurrentEventId);
                return true;
            }

            var exportTemplateIds = new List<int>();
            foreach (DataRow row in templateDataSet.Tables[0].Rows)
            {
                // Convert.ToInt32 accepts any numeric column type here, unlike the direct int
                // casts used for DocumentId and ExportDefinitionId.
                exportTemplateIds.Add(Convert.ToInt32(row["TemplateId"]));
            }
            Logger.Information("Found {TemplateCount} export templates: [{Templates}]", 
                exportTemplateIds.Count, string.Join(", ", exportTemplateIds));

            List<ATExportDefinition> exportDefinitions =
                DefinitionRepository.GetExportDefinitions(sqlConnection, exportTemplateIds);

            // Templates that yield no definitions end the export the same way as the empty checks
            // above.
            if (exportDefinitions.Count == 0)
            {
                await UpdateWorkItemReference(sqlConnection, eventData);
                Logger.Warning("No export definitions found for templates: {Templates}, updating work item reference", 
                    string.Join(", ", exportTemplateIds));
                return true;
            }
            
            Logger.Debug("Retrieved {DefinitionCount} export definitions", exportDefinitions.Count);

            // Retrieve ExportLocations for each ExportDefinition
            int[] exportDefinitionIds = exportDefinitions.Select(eDefinition => eDefinition.Id).ToArray();
            Logger.Debug("Retrieving export locations for definition IDs: [{DefinitionIds}]", 
                string.Join(", ", exportDefinitionIds));
            
            // The IDs are integers taken from the loaded definitions, and the list cannot be empty
            // at this point; for IDs 3 and 7 the filter reads "IN (3, 7)".
            string queryLocations = @"SELECT ExportDefinitionId, ATExportLocation.Name AS ExportLocation
                   FROM ATExportDefinition_ExportLocation
                   JOIN ATExportLocation ON ATExportDefinition_ExportLocation.ExportLocationId = ATExportLocation.Id
                   WHERE ExportDefinitionId IN (" + string.Join(", ", exportDefinitionIds) + ")";

            await using var cmdLocations = new SqlCommand(queryLocations, sqlConnection);
            using var daLocations = new SqlDataAdapter(cmdLocations);
            var locationDataSet = new DataSet();
            daLocations.Fill(locationDataSet);

            // With no location rows at all, every definition would be skipped, so the work item
            // advances without writing files.
            if (locationDataSet.Tables[0].Rows.Count == 0)
            {
                await UpdateWorkItemReference(sqlConnection, eventData);
                Logger.Warning("No export locations found for definitions: {DefinitionIds}, updating work item reference", 
                    string.Join(", ", exportDefinitionIds));
                return true;
            }

            Logger.Debug("Found {LocationCount} export location mappings", locationDataSet.Tables[0].Rows.Count);

            // Each row appends its location name to the first definition with the same ID. Rows
            // whose ID matches no definition are passed over by the null-conditional call, and
            // definitions left with no locations are filtered out before export.
            foreach (DataRow row in locationDataSet.Tables[0].Rows)
            {
                var exportDefinitionId = (int)row["ExportDefinitionId"];
                var exportLocation = row["ExportLocation"].ToString()!;

                ATExportDefinition? definition = exportDefinitions.FirstOrDefault(ed => ed.Id == exportDefinitionId);
                definition?.ExportLocations.Add(exportLocation);
                Logger.Debug("Mapped export location '{Location}' to definition ID: {DefinitionId}", 
                    exportLocation, exportDefinitionId);
            }

            // Perform the export
            var activeExportDefinitions = exportDefinitions.Where(ed => ed.ExportLocations.Count > 0).ToList();
            Logger.Information("Processing {ActiveDefinitionCount} export definitions with locations", activeExportDefinitions.Count);
            
            // Each active definition writes to each of its locations in turn; a failure at any
            // location stops the whole loop and the method returns false, and files already
            // written stay in place.
            foreach (ATExportDefinition exportDefinition in activeExportDefinitions)
            {
                Logger.Debug("Processing export definition ID: {DefinitionId}, FileFormat: {FileFormat}, Locations: {LocationCount}", 
                    exportDefinition.Id, exportDefinition.ExportFileFormat ?? "ALL", exportDefinition.ExportLocations.Count);

                foreach (var location in exportDefinition.ExportLocations)
                {
                    // The path nests the process name and eventData's work item name under the
                    // location, so location "out", process "Claims" and work item "WI-42" give
                    // out/Claims/WI-42 with the platform's separator; a null WorkItemName makes
                    // Path.Combine throw.
                    var targetDirectory = Path.Combine(location, processName, eventData.WorkItemName!);

                    Logger.Debug("Creating target directory: {TargetDirectory}", targetDirectory);
                    // CreateDirectory also creates missing parent folders and does nothing if the
                    // folder exists, so repeated exports reuse the same folder.
                    Directory.CreateDirectory(targetDirectory);
                    Logger.Information("Created target directory: {TargetDirectory}", targetDirectory);

                    // Export filtered documents
                    List<ATDocument> filteredDocuments = exportDefinition.ExportFileFormat != null
                        ? outputDocuments.Where(doc => doc.File != null &&
                                                       doc.Name.EndsWith(exportDefinition.ExportFileFormat,
                                                           StringComparison.OrdinalIgnoreCase)).ToList()
                        : outputDocuments.Where(doc => doc.File != null).ToList();
                    
                    // ExportFileFormat is matched as a case-insensitive suffix of the document
                    // name, so ".pdf" keeps both "Scan.PDF" and "Scan.pdf". With no format, every
                    // document that has content is kept.
                    Logger.Debug("Filtered {FilteredCount} documents for export (out of {TotalCount}) based on format filter: {Filter}", 
                        filteredDocuments.Count, outputDocuments.Count, exportDefinition.ExportFileFormat ?? "NONE");

                    foreach (ATDocument document in filteredDocuments)
                    {
                        // The stored document name becomes the file name, and WriteAllBytes
                        // overwrites an existing file, so a re-run, or two documents with the same
                        // name, leaves only the last one written.
                        string documentPath = Path.Combine(targetDirectory, document.Name);
                        File.WriteAllBytes(documentPath, document.File!);
                        Logger.Information("Exported document: {DocumentName} to {FilePath} ({Size} bytes)", 
                            document.Name, documentPath, document.File!.Length);
                    }

                    // Create a done flag file if configured
                    if (!string.IsNullOrEmpty(exportDefinition.DoneFlag))
                    {
                        // The flag is an empty file written only after every filtered document for
                        // this location, so its presence marks that location's files as written.
                        var doneFilePath = Path.Combine(targetDirectory, exportDefinition.DoneFlag);
                        File.WriteAllText(doneFilePath, string.Empty);
                        Logger.Information("Created done flag file: {DoneFilePath}", doneFilePath);
                    }
                    
                    Logger.Debug("Completed export to location: {Location}, exported {DocumentCount} documents", 
                        location, filteredDocuments.Count);
                }
            }
            
            Logger.Debug("Updating work item reference to next event: {NextEventId}", eventData.NextEventId);
            // The work item advances only after every location has been written; if any write
            // fails, the catch returns false before this update runs.
            await UpdateWorkItemReference(sqlConnection, eventData);
            
            Logger.Information("Export process completed successfully for WorkItemId: {WorkItemId}, processed {DefinitionCount} export definitions", 
                eventData.WorkItemId, activeExportDefinitions.Count);
            return true;
        }
        catch (Exception ex)
        {
            // The exception is logged with the work item and event IDs and then swallowed, so
            // callers learn of the failure only through the false result.
            Logger.Error(ex, "Error in export process for WorkItemId: {WorkItemId}, EventId: {EventId}", 
                eventData.WorkItemId, eventData.CurrentEventId);
            return false;
        }
    }

    /// <summary>
    /// Used by the early exits and by the normal finish. It points the reference row at
    /// eventData.NextEventId, clears the pending-event fields and the server request parameter,
    /// sets the request type and stamps local time. Unlike the decision update, it leaves
    /// SourceQueueId as it is, and the affected row count is not checked.
    /// </summary>
    private static async Task UpdateWorkItemReference(SqlConnection sqlConnection, EventModel eventData)
    {
        const string queryUpdate = """
                                        Update ATWorkItemReference 
                                        SET EventID = @eventId,
                                            PendEventId = 0, 
                                            PendQueueId = null, 
                                            PendExpirationTime = NULL, 
                                            ServerRequest = @serverRequest,
                                            ServerRequestParam = NULL, 
                                            LastActionDate = @lastActionDate
                                        WHERE WorkItemID = @workItemId
                                    """;

        await using var cmd = new SqlCommand(queryUpdate, sqlConnection);
        cmd.Parameters.AddWithValue("@eventId", eventData.NextEventId);
        cmd.Parameters.AddWithValue("@workItemId", eventData.WorkItemId);
        cmd.Parameters.AddWithValue("@serverRequest", (int)serverRequestTypes.ServerRequestDecisionComplete);
        cmd.Parameters.AddWithValue("@lastActionDate", DateTime.Now);
        await cmd.ExecuteNonQueryAsync();
    }
}
