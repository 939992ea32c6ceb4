/*
 * Maps ATProcessGroup, a named grouping that process definitions join through their optional
 * ProcessGroupId. AtprocessDefinitions is the inverse side of AtprocessDefinition.ProcessGroup.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace DORBENO.DatabaseAccess.FenvozoDataModels;

[Table("ATProcessGroup")]
[Index("ProcessGroup", Name = "ATProcessGroup_IX_ProcessGroup")]
public partial class AtprocessGroup
{
    [Key]
    [Column("ProcessGroupID")]
    public int ProcessGroupId { get; set; }

    /// <summary>
    /// This label is indexed but not unique, so two groups may share it and are told apart only by
    /// ProcessGroupId.
    /// </summary>
    [StringLength(32)]
    public string? ProcessGroup { get; set; }

    [StringLength(255)]
    public string? Description { get; set; }

    [InverseProperty("ProcessGroup")]
    public virtual ICollection<AtprocessDefinition> AtprocessDefinitions { get; set; } = new List<AtprocessDefinition>();
}
