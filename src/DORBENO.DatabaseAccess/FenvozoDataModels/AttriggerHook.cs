/*
 * Maps a named trigger hook. AteventTriggerDefinitions lists every trigger definition whose Hook
 * navigation points at this row.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace DORBENO.DatabaseAccess.FenvozoDataModels;

[Table("ATTriggerHook")]
public partial class AttriggerHook
{
    [Key]
    public int Id { get; set; }

    [StringLength(255)]
    public string Name { get; set; } = null!;

    [InverseProperty("Hook")]
    public virtual ICollection<AteventTriggerDefinition> AteventTriggerDefinitions { get; set; } = new List<AteventTriggerDefinition>();
}
