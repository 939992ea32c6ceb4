/*
 * Stores and edits documents held in the Atdocument table, together with a per-template row in a
 * separate table whose name DocumentTemplateTableConstants derives from a template or cabinet
 * name, keyed by DocumentId. Document rows go through the EF Core context, while template tables
 * are reached with raw SQL built from quoted column names and parameters. Add, content update and
 * template change run in a context transaction, so the document row and its template row are saved
 * or rolled back together. The raw ADO.NET commands run on the context's own connection, which is
 * opened just before execution and closed after.
 */
using DORBENO.Core.Constants;
using DORBENO.Core.Enums;
using DORBENO.Core.Models.Request;
using DORBENO.DatabaseAccess.Interfaces;
using DORBENO.DatabaseAccess.FenvozoDataContext;
using DORBENO.DatabaseAccess.FenvozoDataModels;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using System.Data;
using System.Data.Common;
using DORBENO.DatabaseAccess.Helpers;
using Microsoft.EntityFrameworkCore.Storage;

namespace DORBENO.DatabaseAccess.Repositories
{
    /// <summary>
    /// Repository for Atdocument built on the FENVOZORepository base, adding work-item checks,
    /// template-table reads and writes, and soft or permanent deletion.
    /// </summary>
    public class DocumentRepository : FENVOZORepository<Atdocument>, IDocumentRepository
    {
        /// <summary>
        /// The same context handed to the base class, kept here so the methods can reach other
        /// entity sets and the raw database connection.
        /// </summary>
        private GalveVik2015Context _context;

        public DocumentRepository(GalveVik2015Context context) : base(context)
        {
            _context = context;
        }

        /// <summary>
        /// Returns the documents of the work item that the request's reference id points to, with
        /// each document's cabinet and its definitions loaded, sorted by DisplayOrder.
        /// </summary>
        public async Task<List<Atdocument>> ListDocumentsByWorkItemReference(DocumentsRequest documentRequest)
        {
            // The subquery turns the reference id into a WorkItemId; an unknown reference yields
            // NULL, and comparing to NULL matches no row, so the list comes back empty.
            String SQLStatement =
                @"
SELECT d.*
FROM ATDocument d
where d.WorkItemId = (select WorkItemId from ATWorkItemReference where WorkItemReferenceId = @WorkItemReference)
";


            // The status filter is only appended when ids are given; for ids 2 and 5 the text
            // becomes "and d.ReviewStatusId in (2,5)", and an empty or null array leaves all
            // statuses in.
            if (documentRequest.ReviewStatusIds != null && documentRequest.ReviewStatusIds.Length > 0)
            {
                SQLStatement += "and d.ReviewStatusId in (" + string.Join(",", documentRequest.ReviewStatusIds) + ") ";
            }

            // EF Core composes the Include and OrderBy around the raw SQL, so the statement must
            // stay a plain SELECT of the Atdocument columns.
            return await _context.Atdocuments
                .FromSqlRaw(SQLStatement, new SqlParameter("@WorkItemReference", documentRequest.WorkItemReferenceId))
                .Include(d => d.Cabinet).ThenInclude(c => c.AtdocumentCabinetDefs)
                .OrderBy(d => d.DisplayOrder)  // add this just so it is consistent when viewing in the debugger.   the re-ordering still occurs.
                .ToListAsync();
        }

        /// <summary>
        /// Reads the requested columns of one template table for a set of documents, returning one
        /// dictionary per row keyed by the field names as passed in; callers need at least one id,
        /// since an empty array leaves "IN ()" in the statement.
        /// </summary>
        public async Task<List<Dictionary<string, object>>> GetTemplateDataAsync(string tableName, List<string> fields, int[] documentIds)
        {
            // Each column name is bracket-quoted, so names with spaces or reserved words still
            // form valid SQL.
            var fieldNames = string.Join(", ", fields.Select(QuoteIdentifier));
            // One parameter per id, named by position: ids 7 and 9 become "@documentId0,
            // @documentId1", matching the names added in the loop below.
            var parameterNames = string.Join(", ", documentIds.Select((id, index) => $"@documentId{index}"));

            var query = $"SELECT {fieldNames} FROM {DocumentTemplateTableConstants.GetDocumentTemplateTableName(tableName)} WHERE DocumentId IN ({parameterNames})";

            var result = new List<Dictionary<string, object>>();

            // The command is created on the context's underlying connection, so it uses the same
            // connection string and session as EF Core.
            using (var cmd = _context.Database.GetDbConnection().CreateCommand())
            {
                cmd.CommandText = query;
                for (int i = 0; i < documentIds.Length; i++)
                {
                    cmd.Parameters.Add(new SqlParameter($"@documentId{i}", documentIds[i]));
                }

                // Opening through the context lets EF Core track the connection state, so the
                // CloseConnectionAsync below is matched with this call.
                await _context.Database.OpenConnectionAsync();
                using (var reader = await cmd.ExecuteReaderAsync())
                {
                    while (await reader.ReadAsync())
                    {
                        var record = new Dictionary<string, object>();
                        foreach (var field in fields)
                        {
                            // Columns are read by their unquoted names; a database NULL comes back
                            // as DBNull.Value rather than null.
                            record[field] = reader[field];
                        }
                        result.Add(record);
                    }
                }
                await _context.Database.CloseConnectionAsync();
            }

            return result;
        }

        /// <summary>
        /// Renames a document after checking that it belongs to the work item named by the
        /// request's reference id, and stamps the user and time.
        /// </summary>
        public async Task<Atdocument> RenameDocumentAsync(string userName, RenameDocumentRequest renameDocumentRequest)
        {
            //get the doc from the database
            var document = await _context.Atdocuments.Include(d => d.Cabinet).FirstOrDefaultAsync(d => d.DocumentId == renameDocumentRequest.DocumentId);

            //check the doc was returned
            if (document == null)
            {
                // A missing document is reported by exception rather than a null return, unlike
                // DeleteDocumentAsync, which returns false.
                throw new InvalidOperationException($"Document with ID {renameDocumentRequest.DocumentId} does not exist.");
            }

            //check the workItempReferenceIds matches what was sent in the request
            var workitem = await _context.AtworkItemReferences.FirstOrDefaultAsync(wi => wi.WorkItemReferenceId == renameDocumentRequest.WorkItemReferenceId);
            // A reference id that matches no row gives null here, so the check throws unless the
            // document's own WorkItemId is also null.
            if (document.WorkItemId != workitem?.WorkItemId)
            {
                throw new InvalidOperationException($"Document's WorkItemId {document.WorkItemId} does not match WorkItemId {workitem?.WorkItemId}.");
            }

            //update the document fields
            document.UserName = userName;
            // The timestamp is local server time, not UTC.
            document.LastModified = DateTime.Now;
            document.DocumentName = renameDocumentRequest.NewName;

            //Update the database
            _context.Atdocuments.Update(document);
            // Update marks the whole entity as modified, so every column of the document row is
            // written, not just the name.
            await _context.SaveChangesAsync();

            return document;
        }

        /// <summary>
        /// Replaces a document's stored file and size after the same existence and work-item checks
        /// as renaming, inside a transaction.
        /// </summary>
        public async Task<Atdocument> UpdateDocumentContentAsync(string userName, UpdateDocumentContentRequest updateDocumentContentRequest)
        {
            // The transaction is disposed by the using declaration when the method leaves, whether
            // by return or exception.
            using var transaction = await _context.Database.BeginTransactionAsync();

            try
            {
                //get the workitem from the database
                var workitem = await _context.AtworkItemReferences.FirstOrDefaultAsync(wi => wi.WorkItemReferenceId == updateDocumentContentRequest.WorkItemReferenceId);

                //get the doc from the database
                var document = await _context.Atdocuments.Include(doc => doc.Cabinet)
                                                         .FirstOrDefaultAsync(doc => doc.DocumentId == updateDocumentContentRequest.DocumentId);

                //check the doc was returned
                if (document == null)
                {
                    throw new InvalidOperationException($"Document with ID {updateDocumentContentRequest.DocumentId} does not exist.");
                }

                //check the workItempReferenceIds matches what was sent in the request
                if (document.WorkItemId != workitem?.WorkItemId)
                {
                    throw new InvalidOperationException($"Document's WorkItemId {document.WorkItemId} does not match WorkItemId {workitem?.WorkItemId}.");
                }

                //update the document fields
                document.DocumentSize = updateDocumentContentRequest.DocumentFile.Length;
                document.Document = updateDocumentContentRequest.DocumentFile;
                document.UserName = userName;
                document.LastModified = DateTime.Now;

                //update the document in the database
                _context.Atdocuments.Update(document);

                await _context.SaveChangesAsync();

                //commit transaction
                await transaction.CommitAsync();

                return document;
            }
            catch (Exception)
            {
                //Rollback transaction if there is any failure
                await transaction.RollbackAsync();
                // A bare throw rethrows the original exception with its stack trace after the
                // rollback.
                throw;
            }
        }

        /// <summary>
        /// Writes new values into a document's row of the named template table with one UPDATE,
        /// outside any transaction; the request needs at least one field, or the SET list is empty.
        /// </summary>
        public async Task UpdateDocumentFields(string userName, UpdateDocumentFieldListRequest updateDocumentFieldListRequest)
        {
            // Generate the SQL for updating the template fields of the document record
            var tableName = DocumentTemplateTableConstants.GetDocumentTemplateTableName(updateDocumentFieldListRequest.DocumentTemplateName);
            // Each field gets a positional placeholder: fields Title and Code give "[Title] =
            // @FieldValue0, [Code] = @FieldValue1".
            var fieldUpdatePlaceholders = updateDocumentFieldListRequest.FieldsToUpdate.Select((field, index) => $"{QuoteIdentifier(field.FieldName)} = @FieldValue{index}").ToList();
            // The template table name comes from DocumentTemplateTableConstants, not from the
            // request text directly.
            var sql = $"UPDATE {tableName} SET {string.Join(", ", fieldUpdatePlaceholders)} WHERE DocumentId = @DocumentId";

            // Execute the UPDATE statement manually
            using (var cmd = _context.Database.GetDbConnection().CreateCommand())
            {
                cmd.CommandText = sql;
                cmd.Parameters.Add(new SqlParameter("@DocumentId", updateDocumentFieldListRequest.DocumentId));
                for (int i = 0; i < updateDocumentFieldListRequest.FieldsToUpdate.Count; i++)
                {
                    // Parameter indexes follow the same order as the placeholders built above, so
                    // each value lands in its own column.
                    cmd.Parameters.Add(new SqlParameter($"@FieldValue{i}", updateDocumentFieldListRequest.FieldsToUpdate[i].FieldValue));
                }

                await _context.Database.OpenConnectionAsync();
                // The number of affected rows is not checked, so a DocumentId with no template row
                // updates nothing without error.
                await cmd.ExecuteNonQueryAsync();
                await _context.Database.CloseConnectionAsync();
            }
        }

        /// <summary>
        /// Moves a document to another template: the cabinet id is changed, the row in the old
        /// template table is deleted and a new row with the given fields is inserted, all in one
        /// transaction.
        /// </summary>
        public async Task ChangeTemplateForDocument(string userName, string templateToRemoveRecord, UpdateDocumentFieldListRequest updateDocumentFieldListRequest)
        {
            // ExecuteSqlRawAsync below runs on the context and takes part in this transaction, so
            // the delete is undone if the insert fails.
            using (var transaction = await _context.Database.BeginTransactionAsync())
            {
                try
                {
                    // Fetch the record            
                    var document = await _context.Atdocuments.Include(doc => doc.Cabinet)
                                                             .FirstOrDefaultAsync(doc => doc.DocumentId == updateDocumentFieldListRequest.DocumentId);
                    if (document == null)
                    {
                        throw new InvalidOperationException($"Document with ID {updateDocumentFieldListRequest.DocumentId} does not exist.");
                    }

                    // The document's cabinet is its template, so the new template id is stored as
                    // CabinetId.
                    document.CabinetId = updateDocumentFieldListRequest.DocumentTemplateId;
                    _context.Atdocuments.Update(document);
                    await _context.SaveChangesAsync();

                    // Remove the record from the template that was previously assigned
                    string deleteSql = $"DELETE FROM {DocumentTemplateTableConstants.GetDocumentTemplateTableName(templateToRemoveRecord)} WHERE DocumentId = @DocumentId";
                    await _context.Database.ExecuteSqlRawAsync(deleteSql, new SqlParameter("@DocumentId", updateDocumentFieldListRequest.DocumentId));

                    // The new template row is written after the document save, keyed by the same
                    // DocumentId.
                    await DocumentTemplateDefTableHelper.InsertRecordIntoTemplateTableAsync(updateDocumentFieldListRequest.DocumentTemplateName, updateDocumentFieldListRequest.DocumentId, updateDocumentFieldListRequest.FieldsToUpdate, _context);

                    await transaction.CommitAsync();
                }
                catch
                {
                    await transaction.RollbackAsync();
                    throw;
                }
            }
        }

        /// <summary>
        /// Deletes a document either permanently or by marking it with the Deleted review status,
        /// returning false when no document has that id.
        /// </summary>
        public async Task<bool> DeleteDocumentAsync(int documentId, bool permanently)
        {
            // 1) Try to get document and verify check if document exists
            var document = await _context.Atdocuments
                .Include(doc => doc.Cabinet)
                .FirstOrDefaultAsync(doc => doc.DocumentId == documentId);

            if (document == null)
            {
                // Not finding the document is a normal result here, not an exception.
                return false; // Document not found
            }

            // 2) Perform action
            if (permanently)
            {
                // The template-table delete inside runs at once, while the note and document
                // removals wait for the SaveChangesAsync below.
                await PermanentlyDeleteDocument(document);
            }
            else
            {
                await SoftDeleteDocument(document);
            }

            // 3) Save changes
            await _context.SaveChangesAsync();

            return true;
        }

        /// <summary>
        /// Creates a document row and its template row in one transaction; the request's WorkItemId
        /// is looked up as a work item reference id and resolved to the real WorkItemId.
        /// </summary>
        public async Task<Atdocument> AddDocumentAsync(string userName, AddDocumentRequest document)
        {
            using (var transaction = await _context.Database.BeginTransactionAsync())
            {
                try
                {
                    var workItem = await _context.AtworkItemReferences
                        .FirstOrDefaultAsync(wi => wi.WorkItemReferenceId == document.WorkItemId);
                    if (workItem == null)
                    {
                        throw new InvalidOperationException($"Work item with ID {document.WorkItemId} does not exist.");
                    }

                    // The cabinet is loaded with its definitions and set as the new document's
                    // Cabinet navigation, so EF Core links it without querying again.
                    var cabinet = await _context.AtdocumentCabinets.Include(c => c.AtdocumentCabinetDefs)
                        .FirstOrDefaultAsync(c => c.CabinetId == document.DocumentTemplateId); // Include 'AtDocumentCabinetDef' list of Defs
                    if (cabinet == null)
                    {
                        throw new InvalidOperationException($"Cabinet with ID {document.DocumentTemplateId} does not exist.");
                    }

                    // Add the new row to the [atdocument] table
                    var newDocument = new Atdocument
                    {
                        DocumentName = document.DocumentName,
                        ReviewStatusId = 1, // New record and not yet verified in the database [atdocumenta_review_status] table
                        ReviewNumber = 1, // Hardcoded value to ensure database record is not null always              
                        CabinetId = document.DocumentTemplateId,
                        WorkItemId = workItem.WorkItemId, // Work item association   
                        DocumentSize = document.DocumentFile.Length,
                        Document = document.DocumentFile,
                        DocumentLink = null, // Not set now
                        UserName = userName,
                        LastModified = DateTime.Now,
                        Cabinet = cabinet,
                        DisplayOrder = document.DisplayOrder
                    };

                    // Add the new document to the database
                    _context.Atdocuments.Add(newDocument);
                    // The document is saved before the template row is written, so
                    // newDocument.DocumentId as stored can key that row.
                    await _context.SaveChangesAsync();

                    // Update the associated template
                    await DocumentTemplateDefTableHelper.InsertRecordIntoTemplateTableAsync(document.DocumentTemplateName, newDocument.DocumentId, document.Fields, _context);


                    // Commit the transaction
                    await transaction.CommitAsync();
                    return newDocument;
                }
                catch (Exception)
                {
                    // Roll back the transaction if anything fails
                    await transaction.RollbackAsync();
                    throw; // Re-throw the exception for higher-level handling
                }
            }
        }
        /// <summary>
        /// Marks the document's notes and the document itself for removal, and deletes its template
        /// row straight away by raw SQL; the caller's SaveChangesAsync completes the removal.
        /// </summary>
        private async Task PermanentlyDeleteDocument(Atdocument document)
        {
            // Remove associated notes
            var notes = _context.Atnotes.Where(note => note.DocumentId == document.DocumentId);
            // Any runs one query and RemoveRange runs the query again to load the notes it
            // removes.
            if (notes.Any())
            {
                _context.Atnotes.RemoveRange(notes);
            }

            // Drop associated document templates
            var atdocumentcabinetName = document.Cabinet?.CabinetName;
            // Without a loaded cabinet or with an empty cabinet name no template table is known,
            // so that delete is skipped.
            if (!string.IsNullOrEmpty(atdocumentcabinetName))
            {
                string deleteSql = $"DELETE FROM {DocumentTemplateTableConstants.GetDocumentTemplateTableName(atdocumentcabinetName)} WHERE DocumentId = @DocumentId";
                await _context.Database.ExecuteSqlRawAsync(deleteSql, new SqlParameter("@DocumentId", document.DocumentId));
            }

            // Finally, remove the document itself
            _context.Atdocuments.Remove(document);
        }

        /// <summary>
        /// Soft deletion keeps the row and only sets its review status to the Deleted entry, which
        /// must exist in the status table.
        /// </summary>
        private async Task SoftDeleteDocument(Atdocument document)
        {
            // Mark document as deleted (i.e., the value 10 is the delete review status).
            var deletedStatus = await _context.AtdocumenctReviewStatuses
                .FirstOrDefaultAsync(status => status.Id == (int)ATDocumenctReviewStatus.Deleted);

            if (deletedStatus == null)
            {
                throw new InvalidOperationException("The 'Deleted' review status (Id: 10) is missing in the database.");
            }

            // Setting the navigation makes EF Core write the status's key into the document's
            // ReviewStatusId on save.
            document.ReviewStatus = deletedStatus;
            _context.Atdocuments.Update(document);
        }

        /// <summary>
        /// Wraps a name in brackets and doubles any closing bracket inside it: "a]b" becomes
        /// "[a]]b]", and null becomes "[]".
        /// </summary>
        private static string QuoteIdentifier(string name)
        {
            return "[" + name?.Replace("]", "]]") + "]";
        }
    }
}
