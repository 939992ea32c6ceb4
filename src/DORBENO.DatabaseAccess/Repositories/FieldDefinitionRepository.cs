/*
 * Reads and writes the per-work-item values of configurable folder fields through the EF Core
 * context. The two list methods first resolve a process id, from a work item reference or from a
 * queue. They then return that process's displayed field definitions that the user may view. Each
 * definition carries only the date, number, string and option instances of the requested work
 * items. UpdateFieldListOfValues inserts or updates values of all four kinds and commits them in
 * one save, and the option methods run a definition's InitialValue as raw SQL to get the choice
 * strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ConstrainedExecution;
using System.Threading.Tasks;
using DORBENO.Core.Enums;
using DORBENO.Core.Models.Request;
using DORBENO.DatabaseAccess.FenvozoDataContext;
using DORBENO.DatabaseAccess.FenvozoDataModels;
using DORBENO.DatabaseAccess.Interfaces;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using Serilog;

namespace DORBENO.DatabaseAccess.Repositories;

public class FieldDefinitionRepository: FENVOZORepository<AtfieldDefinition>, IFieldDefinitionRepository
{
    /// <summary>
    /// The same context instance that is passed to the base repository, used directly for every
    /// query and save in this class.
    /// </summary>
    private readonly GalveVik2015Context _dbContext;
    private readonly ILogger _logger;

    public FieldDefinitionRepository(GalveVik2015Context context, ILogger logger) : base(context)
    {
        _dbContext = context;
        _logger = logger;
    }

    public async Task<List<AtfieldDefinition>> ListFieldDefinitionsAndInstancesByWorkItemReferenceIdAsync(
        int workItemReferenceId, string userName)
    {
        // This query is built but not run here: it selects the user's parents' rights that grant
        // ViewFolderField on FolderField objects, projected to object GUIDs, and it is composed
        // into the final Contains filter. An unknown userName yields no GUIDs, so the method
        // returns an empty list.
        IQueryable<Guid> allowedFields = _dbContext.Atusers
            .Where(atUser => atUser.UserName == userName).SelectMany(atUser => atUser.Parents)
            .SelectMany(atParent => atParent.Atrights)
            .Where(atRight => atRight.ObjectType == (int)ObjectType.FolderField && atRight.AllowRights == (int)ATRightAllowRight.ViewFolderField)
            .Select(atRight => atRight.ObjectGuid);

        // FirstOrDefaultAsync on an int projection gives 0 when no reference matches, so an
        // unknown reference id filters definitions on ProcessId 0 instead of throwing.
        int currentProcessId = await _dbContext.AtworkItemReferences
            .Where(wiReference => wiReference.WorkItemReferenceId == workItemReferenceId)
            .Select(wiReference => wiReference.WorkItem.ProcessId)
            .FirstOrDefaultAsync();

        // A separate round trip on the same reference fetches the work item id that limits the
        // included instances; it also falls back to 0.
        int workItemId = await _dbContext.AtworkItemReferences
            .Where(wiReference => wiReference.WorkItemReferenceId == workItemReferenceId)
            .Select(wiReference => wiReference.WorkItem.WorkItemId)
            .FirstOrDefaultAsync();

        // Filtered Include loads, per definition, only the instances of workItemId; a definition
        // with no stored value for that work item still comes back, with empty collections.
        return await _dbContext.AtfieldDefinitions
            .Include(field => field.AtfieldInstanceDates
                .Where(fid => fid.WorkItemId == workItemId))
            .Include(field => field.AtfieldInstanceNumbers
                .Where(fin => fin.WorkItemId == workItemId))
            .Include(field => field.AtfieldInstanceStrings
                .Where(fis => fis.WorkItemId == workItemId))
            .Include(field => field.AtfieldInstanceOptions
                .Where(fis => fis.WorkItemId == workItemId))
            .Where(fd => fd.ProcessId == currentProcessId
                         && fd.Display == true
                         && allowedFields.Contains(fd.ObjectId))
            .ToListAsync();
    }

    /// <summary>
    /// Here the process comes from the queue, not from the work items. Instances for every id in
    /// workItemIds are loaded into the same collections, so callers tell them apart by WorkItemId.
    /// </summary>
    public async Task<List<AtfieldDefinition>> ListFieldDefinitionsAndInstancesByWorkItemIdAndQueueIdAsync(
        int[] workItemIds, int queueId, string userName)
    {
        IQueryable<Guid> allowedFields = _dbContext.Atusers
            .Where(atUser => atUser.UserName == userName).SelectMany(atUser => atUser.Parents)
            .SelectMany(atParent => atParent.Atrights)
            .Where(atRight => atRight.ObjectType == (int)ObjectType.FolderField && atRight.AllowRights == (int)ATRightAllowRight.ViewFolderField)
            .Select(atRight => atRight.ObjectGuid);

        // An unknown queueId gives 0, with the same effect as an unknown reference above.
        int currentProcessId = await _dbContext.Atqueues
            .Where(q => q.Id == queueId)
            .Select(q => q.ProcessId)
            .FirstOrDefaultAsync();

        // workItemIds.Contains is sent to SQL as an IN list; an empty array returns the
        // definitions with empty instance collections.
        return await _dbContext.AtfieldDefinitions
            .Include(field => field.AtfieldInstanceDates
                .Where(fid => workItemIds.Contains(fid.WorkItemId)))
            .Include(field => field.AtfieldInstanceNumbers
                .Where(fin => workItemIds.Contains(fin.WorkItemId)))
            .Include(field => field.AtfieldInstanceStrings
                .Where(fis => workItemIds.Contains(fis.WorkItemId)))
            .Include(field => field.AtfieldInstanceOptions
                .Where(fis => workItemIds.Contains(fis.WorkItemId)))
            .Where(fd => fd.ProcessId == currentProcessId
                         && fd.Display == true
                         && allowedFields.Contains(fd.ObjectId))
            .ToListAsync();
    }

    /// <summary>
    /// Each request is matched on FieldId plus workItemId in the table for its kind and is then
    /// updated or added. All four lists are committed by one SaveChangesAsync, and the result is
    /// the number of rows EF wrote, inserts and updates together.
    /// </summary>
    public async Task<int> UpdateFieldListOfValues(List<UpdateFolderFieldValueRequest> dateFields,
        List<UpdateFolderFieldValueRequest> numberFields, List<UpdateFolderFieldValueRequest> stringFields,
        List<UpdateFolderFieldValueRequest> optionFields, int workItemId)
    {
        try
        {
            // Each lookup queries the database and does not see entities added earlier in this
            // call, so a FieldId repeated in one list with no stored row is added twice.
            foreach (var field in dateFields)
            {
                AtfieldInstanceDate? dateInstance =
                    _dbContext.AtfieldInstanceDates.FirstOrDefault(instance => instance.FieldId == field.FieldId && instance.WorkItemId == workItemId);
                
                if (dateInstance != null)
                {
                    // DateTime.Parse uses the current culture and throws on text it cannot read;
                    // the throw reaches the catch before SaveChangesAsync, so this call writes
                    // nothing.
                    dateInstance.FieldValue = DateTime.Parse(field.NewValue);
                    // Update marks every property of the tracked entity as modified, so the row
                    // counts as written even when the value is unchanged.
                    _dbContext.AtfieldInstanceDates.Update(dateInstance);
                    continue;
                }

                _dbContext.AtfieldInstanceDates.Add(new AtfieldInstanceDate
                {
                    FieldId = field.FieldId,
                    WorkItemId = workItemId,
                    FieldName = field.FieldName,
                    FieldValue = DateTime.Parse(field.NewValue)
                });
                    
            }

            foreach (var field in numberFields)
            {
                AtfieldInstanceNumber? numberInstance =
                    _dbContext.AtfieldInstanceNumbers.FirstOrDefault(instance =>
                        instance.FieldId == field.FieldId && instance.WorkItemId == workItemId);
                
                if (numberInstance != null)
                {
                    // decimal.Parse follows the current culture and allows group separators, so
                    // under en-US "1,5" parses as 15, while a comma-decimal culture reads it as
                    // 1.5.
                    numberInstance.FieldValue = decimal.Parse(field.NewValue);
                    _dbContext.AtfieldInstanceNumbers.Update(numberInstance);
                    continue;
                }

                _dbContext.AtfieldInstanceNumbers.Add(new AtfieldInstanceNumber
                {
                    FieldId = field.FieldId,
                    WorkItemId = workItemId,
                    FieldName = field.FieldName,
                    FieldValue = decimal.Parse(field.NewValue)
                });
            }

            foreach (var field in stringFields)
            {
                AtfieldInstanceString? stringInstance = _dbContext.AtfieldInstanceStrings
                    .FirstOrDefault(instance => instance.FieldId == field.FieldId && instance.WorkItemId == workItemId);

                if (stringInstance != null)
                {
                    // String and option values are stored as given, without parsing, so these two
                    // loops cannot fail on format.
                    stringInstance.FieldValue = field.NewValue;
                    _dbContext.AtfieldInstanceStrings.Update(stringInstance);
                    continue;
                }

                _dbContext.AtfieldInstanceStrings.Add(new AtfieldInstanceString
                {
                    FieldId = field.FieldId,
                    WorkItemId = workItemId,
                    FieldName = field.FieldName,
                    FieldValue = field.NewValue
                });
            }

            foreach (var field in optionFields)
            {
                AtfieldInstanceOption? optionInstance = _dbContext.AtfieldInstanceOptions
                    .FirstOrDefault(instance => instance.FieldId == field.FieldId && instance.WorkItemId == workItemId);

                if (optionInstance != null)
                {
                    optionInstance.FieldValue = field.NewValue;
                    _dbContext.AtfieldInstanceOptions.Update(optionInstance);
                    continue;
                }

                _dbContext.AtfieldInstanceOptions.Add(new AtfieldInstanceOption
                {
                    FieldId = field.FieldId,
                    WorkItemId = workItemId,
                    FieldName = field.FieldName,
                    FieldValue = field.NewValue
                });
            }

            // For example, two updated dates plus one new string return 3.
            int updatedFieldsAmount = await _dbContext.SaveChangesAsync();
            _logger.Information("Successfully updated folder {updatedFieldsAmount} fields", updatedFieldsAmount);

            return updatedFieldsAmount;
        }
        catch (Exception e)
        {
            // The exception is logged and rethrown unchanged, so callers still see parse and
            // database errors.
            _logger.Error(e,"Error updating field list of values");
            throw;
        }
    }

    /// <summary>
    /// Runs initialValueSql exactly as given and reads the single column of each row as a string.
    /// Only SqlException is caught: it is logged together with the SQL text and turned into an
    /// empty list, while any other exception reaches the caller.
    /// </summary>
    public async Task<List<string>> ListFieldOptionsByInitialValueSqlAsync(string initialValueSql)
    {
        List<string> result;

        try
        {
            result = await _dbContext.Database.SqlQueryRaw<string>(initialValueSql).ToListAsync();
        }
        catch (SqlException ex)
        {
            _logger.Error(ex, "Invalid SQL in InitialValue: " + initialValueSql + ". Error: " + ex.Message);
            result = new List<string>();
        }

        return result;
    }

    /// <summary>
    /// An unknown fieldId returns an empty list without running any SQL; otherwise the definition's
    /// InitialValue is handed to the raw-query method.
    /// </summary>
    public async Task<List<string>> ListFieldOptionsByFieldIdAsync(int fieldId)
    {
        var fieldDefinition = await _dbContext.AtfieldDefinitions
            .Where(fDef => fDef.FieldId == fieldId)
            .FirstOrDefaultAsync();

        if (fieldDefinition == null)
        {
            return new List<string>();
        }

        return await ListFieldOptionsByInitialValueSqlAsync(fieldDefinition.InitialValue);
    }
}
