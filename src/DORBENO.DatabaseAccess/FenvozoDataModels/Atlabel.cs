using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace DORBENO.DatabaseAccess.FenvozoDataModels;

/// <summary>
/// Maps only the key column; no other column is part of this model.
/// </summary>
[Table("ATLabel")]
public class Atlabel
{
    [Key]
    [Column("LabelID")]
    public int LabelId { get; set; }
}
