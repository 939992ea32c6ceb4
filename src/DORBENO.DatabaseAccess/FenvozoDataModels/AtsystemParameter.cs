/*
 * A name and value parameter store keyed by the integer column ParamID.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace DORBENO.DatabaseAccess.FenvozoDataModels;

[Table("ATSystemParameter")]
public class AtsystemParameter
{
    [Key]
    [Column("ParamID")]
    public int ParamId { get; set; }

    /// <summary>
    /// ParamName has no unique index here, so the same name can appear in more than one row.
    /// </summary>
    [StringLength(255)]
    public string ParamName { get; set; }

    [StringLength(255)]
    public string ParamValue { get; set; }
}
