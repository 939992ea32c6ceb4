/*
 * Keeps one option string per field and work item: it inserts the row when none exists and
 * otherwise overwrites it. Each call saves at once through the context.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using DORBENO.DatabaseAccess.Interfaces;
using DORBENO.DatabaseAccess.FenvozoDataContext;
using DORBENO.DatabaseAccess.FenvozoDataModels;
using Microsoft.EntityFrameworkCore;


namespace DORBENO.DatabaseAccess.Repositories;

public class FieldInstanceOptionRepository: FENVOZORepository<AtfieldInstanceOption>, IFieldInstanceOptionRepository
{
    private readonly GalveVik2015Context _dbContext;

    public FieldInstanceOptionRepository(GalveVik2015Context context) : base(context)
    {
        _dbContext = context;
    }
    
    /// <summary>
    /// Returns true only if SaveChangesAsync wrote a row. Writing the same string that is already
    /// stored changes nothing tracked, so the result is false. New rows get only WorkItemId,
    /// FieldId and FieldValue.
    /// </summary>
    public async Task<bool> UpdateOrInsertValueAsync(int fieldId, int workItemId, string newValue)
    {
        AtfieldInstanceOption fieldInstance =
            await _dbContext.AtfieldInstanceOptions.FirstOrDefaultAsync(fis => fis.WorkItemId == workItemId && fis.FieldId == fieldId);
        
        if (fieldInstance == null)
        {
            fieldInstance = new AtfieldInstanceOption
                { WorkItemId = workItemId, FieldId = fieldId, FieldValue = newValue };
            _dbContext.AtfieldInstanceOptions.Add(fieldInstance);
            return await _dbContext.SaveChangesAsync() > 0;
        }
        
        // The string is stored as given, and the tracked entity's change is picked up by the save
        // without an Update call.
        fieldInstance.FieldValue = newValue;
        return await _dbContext.SaveChangesAsync() > 0;
    }
}
