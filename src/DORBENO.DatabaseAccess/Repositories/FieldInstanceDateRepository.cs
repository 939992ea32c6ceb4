/*
 * Keeps one date value per field and work item: it inserts the row when none exists and otherwise
 * overwrites it. Each call saves at once through the context.
 */
using System;
using System.Linq;
using System.Runtime.ConstrainedExecution;
using System.Threading.Tasks;
using DORBENO.DatabaseAccess.Interfaces;
using DORBENO.DatabaseAccess.FenvozoDataContext;
using DORBENO.DatabaseAccess.FenvozoDataModels;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;


namespace DORBENO.DatabaseAccess.Repositories;

public class FieldInstanceDateRepository: FENVOZORepository<AtfieldInstanceDate>, IFieldInstanceDateRepository
{
    private readonly GalveVik2015Context _dbContext;

    public FieldInstanceDateRepository(GalveVik2015Context context) : base(context)
    {
        _dbContext = context;
    }

    /// <summary>
    /// Returns whether SaveChangesAsync wrote any row. Setting the value already stored leaves the
    /// tracked entity unchanged, so nothing is written and the result is false. New rows set no
    /// FieldName.
    /// </summary>
    public async Task<bool> UpdateOrInsertValueAsync(int fieldId, int workItemId, DateTime newValue)
    {
        AtfieldInstanceDate fieldInstance =
            await _dbContext.AtfieldInstanceDates.FirstOrDefaultAsync(fis => fis.WorkItemId == workItemId && fis.FieldId == fieldId);

        if (fieldInstance == null)
        {
            fieldInstance = new AtfieldInstanceDate
                { WorkItemId = workItemId, FieldId = fieldId, FieldValue = newValue };
            _dbContext.AtfieldInstanceDates.Add(fieldInstance);
            return await _dbContext.SaveChangesAsync() > 0;
        }

        // The entity found above is tracked, so assigning FieldValue is enough for the save to
        // detect the change.
        fieldInstance.FieldValue = newValue;
        return await _dbContext.SaveChangesAsync() > 0;
    }
    
}
