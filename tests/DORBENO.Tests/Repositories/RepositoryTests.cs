/*
 * Writes a string folder field value for each of two fields of work item 1 through the repository
 * from the World fixture, then reads both back in field order.
 */
using DORBENO.DatabaseAccess.Interfaces;
using DORBENO.Tests.WorkItems;

namespace DORBENO.Tests.Repositories;

public class RepositoryTests
{
    [Fact]
    public async Task FolderFieldValuesAreUpdatedOrInsertedAndReadBack()
    {
        using var world = new World();
        // Defines field 2 next to field 1, so the item has two string fields.
        world.Exec("INSERT INTO ATFieldDefinition (FieldID, ProcessID, FieldName, DataType, Locked, Display, ObjectId) VALUES (2, 1, 'Ref', 5, 0, 1, '00000000-0000-0000-0000-0000000000FE')");
        var repository = world.Get<IFieldInstanceStringRepository>();

        // UpdateOrInsertValueAsync must return true for each field, whether it updates or inserts.
        Assert.True(await repository.UpdateOrInsertValueAsync(1, 1, "Globex"));
        Assert.True(await repository.UpdateOrInsertValueAsync(2, 1, "R-9"));

        var values = await world.Get<IFieldInstanceStringRepository>().ListAsync(f => f.WorkItemId == 1);
        // Ordering by FieldId makes the comparison independent of the order in which rows are
        // returned.
        Assert.Equal(new[] { "Globex", "R-9" }, values.OrderBy(v => v.FieldId).Select(v => v.FieldValue));
    }
}
