/*
 * Writes one string field value for a work item, updating the existing row or inserting one, and
 * saves immediately on the context shared with the base repository.
 */
using DORBENO.DatabaseAccess.Interfaces;
using DORBENO.DatabaseAccess.FenvozoDataContext;
using DORBENO.DatabaseAccess.FenvozoDataModels;
using Microsoft.EntityFrameworkCore;

namespace DORBENO.DatabaseAccess.Repositories;

public partial class FieldInstanceStringRepository : FENVOZORepository<AtfieldInstanceString>, IFieldInstanceStringRepository
{
    private GalveVik2015Context _context;

    public FieldInstanceStringRepository(GalveVik2015Context context) : base(context)
    {
        _context = context;
    }

    public async Task<bool> UpdateOrInsertValueAsync(
        int fieldId,
        int workItemId,
        string newValue)
    {
        // Tracked query, unlike the base reads, so assigning FieldValue below is picked up by
        // SaveChangesAsync.
        var fieldInstance = await _context.AtfieldInstanceStrings
            .FirstOrDefaultAsync(fis => fis.WorkItemId == workItemId && fis.FieldId == fieldId);

        if (fieldInstance == null)
        {
            fieldInstance = new AtfieldInstanceString
            {
                WorkItemId = workItemId,
                FieldId = fieldId,
                FieldValue = newValue
            };
            _context.AtfieldInstanceStrings.Add(fieldInstance);
            return await _context.SaveChangesAsync() > 0;
        }

        fieldInstance.FieldValue = newValue;
        // Returns false when the new value equals the stored one, since no change is detected and
        // zero rows are written.
        return await _context.SaveChangesAsync() > 0;
    }
}
