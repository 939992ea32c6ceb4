/*
 * Entity for a lookup row of assignment types, mapped to table ATAssigmentType; each type lists
 * the inbox events whose AssignmentType navigation points back to it.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace DORBENO.DatabaseAccess.FenvozoDataModels;

[Table("ATAssigmentType")]
public class AtassigmentType
{
    [System.ComponentModel.DataAnnotations.Key]
    public int Id { get; set; }

    [System.ComponentModel.DataAnnotations.StringLength(32)]
    public string? Name { get; set; }

    [InverseProperty("AssignmentType")]
    public virtual ICollection<AtinboxEvent> AtinboxEvents { get; set; } = new List<AtinboxEvent>();
}
