using DORBENO.Server.Models;
using Microsoft.Data.SqlClient;
using System.Data;

namespace DORBENO.Server.DataAccess;

public static class FolderFieldRepository
{
    /// <summary>
    /// Gets the folder fields of a process with the work item's value of each (empty when it has none), within the connection's pending transaction where given.
    /// </summary>
    internal static List<FolderField> GetFolderFields(SqlConnection connection, int workItemId, int processId, SqlTransaction transaction = null)
    {
        // Every field of the process is returned, even one with no value for the work item,
        // because each instance table is LEFT JOINed on both the field and the work item.
        var selectFolderFields = @"SELECT fd.FieldName, s.FieldValue AS StringValue, n.FieldValue AS NumberValue, d.FieldValue AS DateValue, o.FieldValue AS OptionValue
              FROM ATFieldDefinition fd
              LEFT JOIN ATFieldInstanceString s ON s.FieldID = fd.FieldID AND s.WorkItemID = @workItemId
              LEFT JOIN ATFieldInstanceNumber n ON n.FieldID = fd.FieldID AND n.WorkItemID = @workItemId
              LEFT JOIN ATFieldInstanceDate d ON d.FieldID = fd.FieldID AND d.WorkItemID = @workItemId
              LEFT JOIN ATFieldInstanceOption o ON o.FieldID = fd.FieldID AND o.WorkItemID = @workItemId
              WHERE fd.ProcessID = @processId
              ORDER BY fd.[Index], fd.FieldID";

        var command = new SqlCommand(selectFolderFields, connection, transaction);
        command.Parameters.AddWithValue("@workItemId", workItemId);
        command.Parameters.AddWithValue("@processId", processId);

        var dataSet = new DataSet();
        new SqlDataAdapter(command).Fill(dataSet);

        // The first non-null column wins, in the fixed order string, number, date, option. A field
        // with no value gets "". Numbers and dates go through ToString, so their text follows the
        // current culture.
        return dataSet.Tables[0].Rows.Cast<DataRow>().Select(row => new FolderField(
            row["FieldName"].ToString(),
            new[] { "StringValue", "NumberValue", "DateValue", "OptionValue" }
                .Select(column => row[column]).FirstOrDefault(value => value != DBNull.Value)?.ToString() ?? string.Empty))
            .ToList();
    }

    /// <summary>
    /// Gets the work item's value of a folder field of the process, by the field's name.
    /// </summary>
    internal static string GetFolderFieldInstanceValue(SqlConnection connection, int workItemId, string fieldName, int processId)
    {
        // Loads all fields of the process and matches the name case-insensitively. The first match
        // in field order wins, and an unknown name gives "".
        return GetFolderFields(connection, workItemId, processId)
            .FirstOrDefault(field => string.Equals(field.Name, fieldName, StringComparison.OrdinalIgnoreCase))?.Value ?? string.Empty;
    }
}
