/*
 * Stores name and value pairs attached to a search by SearchId. The entity is keyless and has no
 * navigation, so EF Core only reads it.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace DORBENO.DatabaseAccess.FenvozoDataModels;

[Keyless]
[Table("ATSearchParam")]
public class AtsearchParam
{
    /// <summary>
    /// A plain integer with no mapped relationship, so finding the parameters of a search means
    /// filtering on this value.
    /// </summary>
    public int SearchId { get; set; }

    [StringLength(50)]
    public string ParamName { get; set; }

    [StringLength(255)]
    public string ParamValue { get; set; }
}
