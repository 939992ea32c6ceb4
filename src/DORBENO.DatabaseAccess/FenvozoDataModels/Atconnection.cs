/*
 * Maps ATConnection, a named connection with an integer Type, credentials, options and default
 * From and Reply-To values. Document cabinets, mails and templates point at it through the
 * collection navigations below. Type is the foreign key to AtconnectionType.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata;

namespace DORBENO.DatabaseAccess.FenvozoDataModels;

[Table("ATConnection")]
public class Atconnection
{
    [Key]
    public int Id { get; set; }

    [StringLength(50)]
    public string Name { get; set; } = null!;

    /// <summary>
    /// Foreign key for TypeNavigation, which is linked by the ForeignKey attribute further down. It
    /// must match an existing AtconnectionType.Id.
    /// </summary>
    public int Type { get; set; }

    [StringLength(255)]
    public string ConnectionString { get; set; } = null!;

    [StringLength(50)]
    public string? UserName { get; set; }

    [StringLength(50)]
    public string? Password { get; set; }

    [StringLength(50)]
    public string? Options { get; set; }

    [StringLength(255)]
    public string? Description { get; set; }

    [StringLength(255)]
    public string? DefaultFrom { get; set; }

    [StringLength(255)]
    public string? DefaultReplyTo { get; set; }

    /// <summary>
    /// The InverseProperty names must match the navigation names on the other side: DbConnection on
    /// cabinets and templates, but Connection on Atmail.
    /// </summary>
    [InverseProperty("DbConnection")]
    public virtual ICollection<AtdocumentCabinet> AtdocumentCabinets { get; set; } = new List<AtdocumentCabinet>();

    [InverseProperty("Connection")]
    public virtual ICollection<Atmail> Atmails { get; set; } = new List<Atmail>();

    [InverseProperty("DbConnection")]
    public virtual ICollection<Attemplate> Attemplates { get; set; } = new List<Attemplate>();

    /// <summary>
    /// Required navigation for Type, initialised with null! because EF Core fills it when loading.
    /// </summary>
    [ForeignKey("Type")]
    [InverseProperty("Atconnections")]
    public virtual AtconnectionType TypeNavigation { get; set; } = null!;
}
