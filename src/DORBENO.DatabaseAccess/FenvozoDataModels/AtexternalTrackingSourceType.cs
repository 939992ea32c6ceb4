/*
 * Maps ATExternalTrackingSourceType, a lookup of source kinds with an optional name of up to 50
 * characters, listing the external tracking definitions that use each kind.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace DORBENO.DatabaseAccess.FenvozoDataModels;

[Table("ATExternalTrackingSourceType")]
public class AtexternalTrackingSourceType
{
    [Key]
    public int Id { get; set; }

    [StringLength(50)]
    public string? Name { get; set; }

    [InverseProperty("SourceType")]
    public virtual ICollection<AtexternalTrackingDefinition> AtexternalTrackingDefinitions { get; set; } = new List<AtexternalTrackingDefinition>();
}
