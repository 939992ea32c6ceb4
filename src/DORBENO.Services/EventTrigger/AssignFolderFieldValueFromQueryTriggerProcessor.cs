/*
 * Runs a stored SQL query for one work item and writes its single result into a folder field of
 * that work item, converting the text to the field's number, string or date type. The trigger
 * action arrives as JSON. The field definition is looked up by field and process, and the typed
 * repository that matches the field's data type inserts or updates the value. A false result means
 * the field was not found, the text did not convert, or the field type is not handled. An empty or
 * whitespace query result counts as success with nothing written.
 */
using DORBENO.Core.EventTrigger;
using DORBENO.Core.Models;
using DORBENO.Core.Models.TriggerAction;
using DORBENO.DatabaseAccess.Interfaces;
using DORBENO.DatabaseAccess.FenvozoDataModels;
using Microsoft.Data.SqlClient;
using Newtonsoft.Json;
using FieldInstanceType = DORBENO.Core.Enums.FieldInstanceType;

namespace DORBENO.Services.EventTrigger;

public class AssignFolderFieldValueFromQueryTriggerProcessor : ITriggerProcessor
{
    private IFieldDefinitionRepository fieldDefinitionRepository;
    private IFieldInstanceStringRepository fieldInstanceStringRepository;
    private IFieldInstanceNumberRepository fieldInstanceNumberRepository;
    private IFieldInstanceDateRepository fieldInstanceDateRepository;
    private ICustomQueryRepository customQueryRepository;

    public AssignFolderFieldValueFromQueryTriggerProcessor(IFieldDefinitionRepository fieldDefinitionRepository,
        IFieldInstanceStringRepository fieldInstanceStringRepository,
        IFieldInstanceNumberRepository fieldInstanceNumberRepository, IFieldInstanceDateRepository fieldInstanceDateRepository,
        ICustomQueryRepository customQueryRepository)
    {
        this.fieldDefinitionRepository = fieldDefinitionRepository;
        this.fieldInstanceStringRepository = fieldInstanceStringRepository;
        this.fieldInstanceNumberRepository = fieldInstanceNumberRepository;
        this.fieldInstanceDateRepository = fieldInstanceDateRepository;
        this.customQueryRepository = customQueryRepository;
    }

    public async Task<bool> ProcessTrigger(string triggerAction, int workItemId)
    {
        var model = JsonConvert.DeserializeObject<AssignFolderFieldValueFromQueryTriggerAction>(triggerAction);

        // The field must be defined for the same process as the trigger, so a FieldId defined only
        // in another process yields false before any query runs.
        AtfieldDefinition? field = await fieldDefinitionRepository.FindAsync(fd => fd.FieldId == model.FieldId && fd.ProcessId == model.ProcessId);
        if (field == null)
            return false;
        FieldInstanceType fieldType = (FieldInstanceType)field.DataType;

        // The stored query sees the work item only through the @workItemId parameter, so its SQL
        // text must use that exact name to filter by work item.
        string? value = await customQueryRepository.ExecuteScalarStringOrDefaultAsync(model.SqlQuery, new SqlParameter("@workItemId", workItemId));
        if (string.IsNullOrWhiteSpace(value))
            return true;

        switch (fieldType)
        {
            case FieldInstanceType.Number:
                // TryParse without a culture uses the current culture, so text such as "1,5" can
                // read differently depending on server settings; text that does not parse returns
                // false and nothing is written.
                if (!decimal.TryParse(value, out decimal decimalValue))
                    return false;
                return await fieldInstanceNumberRepository.UpdateOrInsertValueAsync(model.FieldId, workItemId, decimalValue);
            case FieldInstanceType.String:
                return await fieldInstanceStringRepository.UpdateOrInsertValueAsync(model.FieldId, workItemId, value);
            case FieldInstanceType.Date:
                // Dates follow the same rule: the current culture decides how day and month order
                // are read, and an unparseable result returns false without writing.
                if (!DateTime.TryParse(value, out DateTime dateValue))
                    return false;
                return await fieldInstanceDateRepository.UpdateOrInsertValueAsync(model.FieldId, workItemId, dateValue);
            default:
                return false;
        }
    }
}
