/*
 * Holds one criterion row of a saved search, made of a field, a value, a comparison, a nesting
 * level and a join type, and ordered by ItemIndex.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace DORBENO.DatabaseAccess.FenvozoDataModels;

/// <summary>
/// The table is keyless and therefore read-only to EF Core. The index on SearchId serves fetching
/// all criteria of one search.
/// </summary>
[Keyless]
[Table("ATSearchCriterion")]
[Index("SearchId", Name = "ATSearchCriterion_SearchId")]
public class AtsearchCriterion
{
    /// <summary>
    /// SearchId has no navigation or foreign-key mapping here, so joining criteria to an Atsearch
    /// needs an explicit filter on this value.
    /// </summary>
    public int SearchId { get; set; }

    [StringLength(50)]
    public string FieldName { get; set; }

    [StringLength(50)]
    public string FieldValue { get; set; }

    public int FieldType { get; set; }

    public int DataType { get; set; }

    public int Compare { get; set; }

    public int NestLevel { get; set; }

    public int JoinType { get; set; }

    public int ItemIndex { get; set; }
}
