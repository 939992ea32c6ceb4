/*
 * Maps ATEventType, a lookup of event kinds with a required short name of up to 16 characters.
 * Event definitions point to it through EventTypeId, and AteventDefinitions lists them.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace DORBENO.DatabaseAccess.FenvozoDataModels;

[Table("ATEventType")]
public class AteventType
{
    [Key]
    public int Id { get; set; }

    [StringLength(255)]
    public string? Description { get; set; }

    [StringLength(16)]
    public string ShortName { get; set; } = null!;

    [InverseProperty("EventType")]
    public virtual ICollection<AteventDefinition> AteventDefinitions { get; set; } = new List<AteventDefinition>();
}
