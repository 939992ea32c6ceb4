/*
 * Keyless, read-only list of search type names, each up to 50 characters.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace DORBENO.DatabaseAccess.FenvozoDataModels;

[Keyless]
[Table("ATSearchTypeDefinition")]
public class AtsearchTypeDefinition
{
    [StringLength(50)]
    public string TypeName { get; set; }
}
