/*
 * Registers a searchable source, keyed by ObjectGuid, that names its connection, database and
 * table and the base URL for result links. Saved searches and display fields refer back to it by
 * this Guid.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace DORBENO.DatabaseAccess.FenvozoDataModels;

[Table("ATSearchRegistration")]
public class AtsearchRegistration
{
    [Key]
    public Guid ObjectGuid { get; set; }

    [StringLength(50)]
    public string SearchLocation { get; set; }

    [StringLength(50)]
    public string SearchType { get; set; }

    [StringLength(50)]
    public string ConnectionName { get; set; }

    [StringLength(50)]
    public string DatabaseName { get; set; }

    [StringLength(50)]
    public string TableName { get; set; }

    [StringLength(255)]
    public string BaseLinkUrl { get; set; }

    /// <summary>
    /// The foreign key is the string ConnectionName rather than a numeric id. A null name leaves
    /// the registration without a connection.
    /// </summary>
    [ForeignKey("ConnectionName")]
    [InverseProperty("AtsearchRegistrations")]
    public virtual AtenterpriseConnection ConnectionNameNavigation { get; set; }

    /// <summary>
    /// The collection is the inverse of Atsearch.SearchRegistration and starts as an empty list.
    /// </summary>
    [InverseProperty("SearchRegistration")]
    public virtual ICollection<Atsearch> Atsearches { get; set; } = new List<Atsearch>();
}
