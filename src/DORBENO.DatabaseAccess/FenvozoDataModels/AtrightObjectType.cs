/*
 * Maps ATRightObjectType, the lookup of object type ids used by Atright.ObjectType. Name is
 * required and holds at most 64 characters.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace DORBENO.DatabaseAccess.FenvozoDataModels;

[Table("ATRightObjectType")]
public partial class AtrightObjectType
{
    [Key]
    public int Id { get; set; }

    [StringLength(64)]
    public string Name { get; set; } = null!;

    [InverseProperty("ObjectTypeNavigation")]
    public virtual ICollection<Atright> Atrights { get; set; } = new List<Atright>();
}
