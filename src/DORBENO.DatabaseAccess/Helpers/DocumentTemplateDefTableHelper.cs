/*
 * Writes one row into a document template's table with raw SQL. The document id and each supplied
 * field each become a column, and the values travel as SqlParameters. The statement runs at once
 * through the caller's context instead of waiting for SaveChanges.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DORBENO.Core.Constants;
using DORBENO.Core.Models.Request;
using DORBENO.DatabaseAccess.FenvozoDataContext;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;

namespace DORBENO.DatabaseAccess.Helpers
{
    internal static class DocumentTemplateDefTableHelper
    {
        internal static async Task InsertRecordIntoTemplateTableAsync(string documentTemplateName, int documentId, 
            IEnumerable<UpdateDocumentFieldRequest> fieldsToUpdate, GalveVik2015Context context)
        {
            // Build the INSERT statement and SqlParameter array dynamically
            var allFields = new List<UpdateDocumentFieldRequest> {
                new()
                {
                    FieldName = "DocumentId",
                    FieldValue = documentId.ToString(),
                    FieldType = Core.Enums.ATDocumentFieldType.Integer
                }
            };
            // Only name and value are copied, so FieldType is dropped; with no fields, the row
            // holds just DocumentId.
            allFields.AddRange(fieldsToUpdate.Select(field => new UpdateDocumentFieldRequest
            {
                FieldName = field.FieldName,
                FieldValue = field.FieldValue
            }));
            // Example: documentId 42 with fields Amount and Name gives ([DocumentId], [Amount],
            // [Name]) VALUES (@p0, @p1, @p2), with @p0 = "42"; a ] inside a name is escaped by
            // doubling it.
            var columns = string.Join(", ", allFields.Select(f => $"[{f.FieldName.Replace("]", "]]")}]"));
            var parameters = string.Join(", ", allFields.Select((f, i) => $"@p{i}"));

            var insertSql = $"INSERT INTO {DocumentTemplateTableConstants.GetDocumentTemplateTableName(documentTemplateName)} ({columns}) VALUES ({parameters})";

            // Null field values are sent as DBNull so the column gets SQL NULL.
            var sqlParameters = allFields.Select((f, i) => new SqlParameter($"@p{i}", (object)f.FieldValue ?? DBNull.Value)).ToArray();

            await context.Database.ExecuteSqlRawAsync(insertSql, sqlParameters);
        }
    }
}
