/*
 * Handles a trigger that sets a work item field from the result of a configured SQL query. It
 * reads the action settings from JSON, looks up the field's data type in ATFieldDefinition, runs
 * the configured query with @workItemId bound, and converts the single value it returns to that
 * type. The value is then upserted with a MERGE into the table for that type (date, number, string
 * or option), keyed by work item and field. It returns false only when a date or number result
 * cannot be parsed.
 */
using DORBENO.Core.Enums;
using DORBENO.Core.Models.TriggerAction;
using Microsoft.Data.SqlClient;
using Newtonsoft.Json;

namespace DORBENO.Server.Helpers.TriggerProcessors;

public class AssignFolderFieldValueFromQueryTriggerProcessor : ITriggerProcessor
{
    public async Task<bool> ProcessTrigger(SqlConnection sqlConnection, string triggerAction, int workItemId)
    {
        // If triggerAction is the JSON literal null, action is null and the first property access
        // below throws.
        var action = JsonConvert.DeserializeObject<AssignFolderFieldValueFromQueryTriggerAction>(triggerAction);

        // query #1 - select field instance type
        var sqlQueryFieldInstanceType =
            @"SELECT TOP 1 [DataType]
              FROM [dbo].[ATFieldDefinition] 
              WHERE [FieldID] = @fieldId AND [ProcessID] = @processId";

        using var sqlCommandFieldInstanceType = new SqlCommand(sqlQueryFieldInstanceType, sqlConnection);
        sqlCommandFieldInstanceType.Parameters.AddWithValue("@fieldId", action.FieldId);
        sqlCommandFieldInstanceType.Parameters.AddWithValue("@processId", action.ProcessId);

        // The connection may arrive closed. It is opened here and left open, since every later
        // command reuses it.
        if (sqlConnection.State != System.Data.ConnectionState.Open)
        {
            sqlConnection.Open();
        }

        // ExecuteScalar returns null when no definition row exists, and Convert.ToByte below turns
        // that null into 0.
        var fieldInstanceTypeValue = sqlCommandFieldInstanceType.ExecuteScalar();

        // query #2 - execute sql query that must return single value
        using var sqlCommand = new SqlCommand(action.SqlQuery, sqlConnection);
        // Only @workItemId is supplied, so the configured query can refer to that parameter and no
        // other.
        sqlCommand.Parameters.AddWithValue("@workItemId", workItemId);

        // ExecuteScalar returns the first column of the first row and ignores the rest. No rows
        // gives null, and a SQL NULL gives DBNull.
        object result = sqlCommand.ExecuteScalar();

        // DataType must fit in a byte, since Convert.ToByte throws OverflowException above 255.
        // This conversion runs only after the configured query has already executed.
        var fieldInstanceType = (FieldInstanceType)Convert.ToByte(fieldInstanceTypeValue);
        // DBNull.ToString() returns an empty string, so a SQL NULL result is handled the same way
        // as no row and is caught by the empty check below.
        string newFieldValue = result?.ToString();

        // An empty or whitespace result leaves any stored field value as it is and still counts as
        // success.
        if (string.IsNullOrWhiteSpace(newFieldValue))
        {
            //handle empty field result
            return true;
        }

        // A data type with no case here passes through the switch, writes nothing, and the method
        // returns true.
        switch (fieldInstanceType)
        {
            case FieldInstanceType.Date:
                // DateTime.TryParse uses the current culture. A datetime result turned into text
                // by ToString parses back, while text that is not a date returns false and writes
                // nothing.
                if (DateTime.TryParse(newFieldValue, out DateTime parsedDate))
                {
                    UpdateDateFieldValue(sqlConnection, workItemId, action.FieldId, parsedDate);
                }
                else
                {
                    return false;
                }

                break;
            case FieldInstanceType.Number:
                // Example: a query returning 12.5 gives the text "12.5". ToString and TryParse
                // both use the current culture, so it parses back to 12.5 and is merged into
                // ATFieldInstanceNumber.
                if (decimal.TryParse(newFieldValue, out decimal parsedNumber))
                {
                    UpdateNumberFieldValue(sqlConnection, workItemId, action.FieldId, parsedNumber);
                }
                else
                {
                    return false;
                }

                break;
            case FieldInstanceType.String:
                // String and option values are written as the raw text, with no length or option
                // checks here.
                UpdateStringFieldValue(sqlConnection, workItemId, action.FieldId, newFieldValue);

                break;
            case FieldInstanceType.Option:
                UpdateOptionFieldValue(sqlConnection, workItemId, action.FieldId, newFieldValue);

                break;
        }

        return true;
    }

    /// <summary>
    /// Upserts one row per WorkItemID and FieldID pair. MERGE updates FieldValue on the existing
    /// row or inserts a new one, so firing the trigger again overwrites the value and adds no
    /// second row.
    /// </summary>
    private void UpdateDateFieldValue(SqlConnection sqlConnection, int workItemId, int fieldId, DateTime newFieldValue)
    {
        // check if Date Field exists
        var sqlQueryExists = $@"
        MERGE [dbo].[ATFieldInstanceDate] AS target
        USING (SELECT @workItemId AS WorkItemID, @fieldId AS FieldID) AS source
        ON target.WorkItemID = source.WorkItemID AND target.FieldID = source.FieldID
        WHEN MATCHED THEN 
            UPDATE SET FieldValue = @newFieldValue
        WHEN NOT MATCHED THEN
            INSERT (WorkItemID, FieldID, FieldValue)
            VALUES (@workItemId, @fieldId, @newFieldValue);";

        using (var sqlCommand = new SqlCommand(sqlQueryExists, sqlConnection))
        {
            sqlCommand.Parameters.AddWithValue("@workItemId", workItemId);
            sqlCommand.Parameters.AddWithValue("@fieldId", fieldId);
            // AddWithValue takes the SQL DateTime type from the parameter's CLR type.
            sqlCommand.Parameters.AddWithValue("@newFieldValue", newFieldValue);
            sqlCommand.ExecuteNonQuery();
        }
    }

    /// <summary>
    /// Same upsert as the date version, against ATFieldInstanceNumber with a decimal parameter.
    /// </summary>
    private void UpdateNumberFieldValue(SqlConnection sqlConnection, int workItemId, int fieldId,
        decimal newFieldValue)
    {
        // check if Number Field exists
        var sqlQueryExists = $@"
        MERGE [dbo].[ATFieldInstanceNumber] AS target
        USING (SELECT @workItemId AS WorkItemID, @fieldId AS FieldID) AS source
        ON target.WorkItemID = source.WorkItemID AND target.FieldID = source.FieldID
        WHEN MATCHED THEN 
            UPDATE SET FieldValue = @newFieldValue
        WHEN NOT MATCHED THEN
            INSERT (WorkItemID, FieldID, FieldValue)
            VALUES (@workItemId, @fieldId, @newFieldValue);";

        using (var sqlCommand = new SqlCommand(sqlQueryExists, sqlConnection))
        {
            sqlCommand.Parameters.AddWithValue("@workItemId", workItemId);
            sqlCommand.Parameters.AddWithValue("@fieldId", fieldId);
            sqlCommand.Parameters.AddWithValue("@newFieldValue", newFieldValue);
            sqlCommand.ExecuteNonQuery();
        }
    }

    /// <summary>
    /// Same upsert against ATFieldInstanceString. The string is sent as NVarChar, the type
    /// AddWithValue uses by default for strings.
    /// </summary>
    private void UpdateStringFieldValue(SqlConnection sqlConnection, int workItemId, int fieldId,
        string newFieldValue)
    {
        // check if String Field exists
        var sqlQueryExists = $@"
        MERGE [dbo].[ATFieldInstanceString] AS target
        USING (SELECT @workItemId AS WorkItemID, @fieldId AS FieldID) AS source
        ON target.WorkItemID = source.WorkItemID AND target.FieldID = source.FieldID
        WHEN MATCHED THEN 
            UPDATE SET FieldValue = @newFieldValue
        WHEN NOT MATCHED THEN
            INSERT (WorkItemID, FieldID, FieldValue)
            VALUES (@workItemId, @fieldId, @newFieldValue);";

        using (var sqlCommand = new SqlCommand(sqlQueryExists, sqlConnection))
        {
            sqlCommand.Parameters.AddWithValue("@workItemId", workItemId);
            sqlCommand.Parameters.AddWithValue("@fieldId", fieldId);
            sqlCommand.Parameters.AddWithValue("@newFieldValue", newFieldValue);
            sqlCommand.ExecuteNonQuery();
        }
    }

    /// <summary>
    /// Same upsert against ATFieldInstanceOption, storing the query's text as the option value.
    /// </summary>
    private void UpdateOptionFieldValue(SqlConnection sqlConnection, int workItemId, int fieldId,
        string newFieldValue)
    {
        // check if Option Field exists
        var sqlQueryExists = $@"
        MERGE [dbo].[ATFieldInstanceOption] AS target
        USING (SELECT @workItemId AS WorkItemID, @fieldId AS FieldID) AS source
        ON target.WorkItemID = source.WorkItemID AND target.FieldID = source.FieldID
        WHEN MATCHED THEN 
            UPDATE SET FieldValue = @newFieldValue
        WHEN NOT MATCHED THEN
            INSERT (WorkItemID, FieldID, FieldValue)
            VALUES (@workItemId, @fieldId, @newFieldValue);";

        using (var sqlCommand = new SqlCommand(sqlQueryExists, sqlConnection))
        {
            sqlCommand.Parameters.AddWithValue("@workItemId", workItemId);
            sqlCommand.Parameters.AddWithValue("@fieldId", fieldId);
            sqlCommand.Parameters.AddWithValue("@newFieldValue", newFieldValue);
            sqlCommand.ExecuteNonQuery();
        }
    }
}
