/*
 * Lookup table of connection types. Each Atconnection points here through its Type column.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace DORBENO.DatabaseAccess.FenvozoDataModels;

[Table("ATConnectionType")]
public class AtconnectionType
{
    [Key]
    public int Id { get; set; }

    [StringLength(50)]
    public string Name { get; set; } = null!;

    [StringLength(200)]
    public string? Description { get; set; }

    /// <summary>
    /// Pairs with Atconnection.TypeNavigation, so one type holds many connections.
    /// </summary>
    [InverseProperty("TypeNavigation")]
    public virtual ICollection<Atconnection> Atconnections { get; set; } = new List<Atconnection>();
}
