/*
 * A server entry keyed by host name, holding logging, limit, interval and status settings. Both
 * scheduled items and event definitions can be assigned to a server through their own navigations.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace DORBENO.DatabaseAccess.FenvozoDataModels;

[Table("ATServer")]
public class Atserver
{
    /// <summary>
    /// The primary key is the host name string itself, so two rows cannot share a host name of up
    /// to 255 characters.
    /// </summary>
    [Key]
    [StringLength(255)]
    public string HostName { get; set; }

    public int? LogLevel { get; set; }

    [StringLength(255)]
    public string LogFile { get; set; }

    public int? Limit { get; set; }

    public int? Interval { get; set; }

    [StringLength(20)]
    public string Status { get; set; }

    public bool? RunExpired { get; set; }

    /// <summary>
    /// The two collections are inverses of different navigations: Server on AtscheduledItem and
    /// AssignedServer on AteventDefinition.
    /// </summary>
    [InverseProperty("Server")]
    public virtual ICollection<AtscheduledItem> AtscheduledItems { get; set; } = new List<AtscheduledItem>();

    [InverseProperty("AssignedServer")]
    public virtual ICollection<AteventDefinition> AteventDefinitions { get; set; } = new List<AteventDefinition>();
}
