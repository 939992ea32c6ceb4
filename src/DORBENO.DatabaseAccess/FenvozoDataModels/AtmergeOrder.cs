/*
 * Entity for ATMergeOrder rows: a key, a required name of at most 50 characters, and the convert
 * definitions whose MergeOrder navigation points back at it.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace DORBENO.DatabaseAccess.FenvozoDataModels;

[Table("ATMergeOrder")]
public class AtmergeOrder
{
    [Key]
    public int Id { get; set; }

    [StringLength(50)]
    public string Name { get; set; } = null!;

    [InverseProperty("MergeOrder")]
    public virtual ICollection<AtconvertDefinition> AtconvertDefinitions { get; set; } = new List<AtconvertDefinition>();
}
