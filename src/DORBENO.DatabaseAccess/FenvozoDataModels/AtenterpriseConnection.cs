/*
 * Maps ATEnterpriseConnection, where each row is identified by its ConnectionName string key and
 * holds the server and login details for a named connection, which search registrations reference.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace DORBENO.DatabaseAccess.FenvozoDataModels;

[Table("ATEnterpriseConnection")]
public class AtenterpriseConnection
{
    [Key]
    [StringLength(50)]
    public string ConnectionName { get; set; } = null!;

    [StringLength(255)]
    public string? Description { get; set; }

    [StringLength(50)]
    public string? ServerName { get; set; }

    [StringLength(50)]
    public string? UserName { get; set; }

    [StringLength(50)]
    public string? Password { get; set; }

    /// <summary>
    /// Filled from the AtsearchRegistration side, whose ConnectionNameNavigation points back at
    /// this row by its string key.
    /// </summary>
    [InverseProperty("ConnectionNameNavigation")]
    public virtual ICollection<AtsearchRegistration> AtsearchRegistrations { get; set; } = new List<AtsearchRegistration>();
}
