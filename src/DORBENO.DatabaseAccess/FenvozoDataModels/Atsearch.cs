/*
 * A saved search keyed by SearchId. It holds display settings, a stored SQL text, sort options and
 * an optional link to the AtsearchRegistration it was built against.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace DORBENO.DatabaseAccess.FenvozoDataModels;

[Table("ATSearch")]
public class Atsearch
{
    [Key]
    public int SearchId { get; set; }

    [StringLength(255)]
    public string Name { get; set; }

    [StringLength(255)]
    public string Description { get; set; }

    public int? Type { get; set; }

    [StringLength(255)]
    public string Owner { get; set; }

    [Column(TypeName = "datetime")]
    public DateTime? LastRun { get; set; }

    /// <summary>
    /// The stored SQL text is capped at 1024 characters, so longer text fails EF validation or
    /// database truncation rules.
    /// </summary>
    [Column("SQLString")]
    [StringLength(1024)]
    public string Sqlstring { get; set; }

    /// <summary>
    /// A nullable byte maps to a SQL Server tinyint column.
    /// </summary>
    public byte? PublicSearch { get; set; }

    [StringLength(50)]
    public string SortField { get; set; }

    public int? SortDirection { get; set; }

    public Guid? ObjectId { get; set; }

    public Guid? SearchRegistrationGuid { get; set; }

    /// <summary>
    /// The foreign key is a nullable Guid, so a search may exist without any registration. In that
    /// case this navigation stays null.
    /// </summary>
    [ForeignKey("SearchRegistrationGuid")]
    [InverseProperty("Atsearches")]
    public virtual AtsearchRegistration SearchRegistration { get; set; }
}
