/*
 * Maps the keyless ATD_DefaultTemplate table, which holds instance, document and revision ids with
 * a description and a document date.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace DORBENO.DatabaseAccess.FenvozoDataModels;

[Table("ATD_DefaultTemplate")]
[Keyless]
public class AtdDefaultTemplate
{
    /// <summary>
    /// The explicit column names use an upper-case "ID". The other ATD_ tables map their InstanceId
    /// and DocumentId by the property name alone.
    /// </summary>
    [Column("InstanceID")]
    public int? InstanceId { get; set; }

    [Column("DocumentID")]
    public int? DocumentId { get; set; }

    public int? RevNum { get; set; }

    [StringLength(255)]
    public string? RevStatus { get; set; }

    [StringLength(255)]
    public string? Description { get; set; }

    [Column(TypeName = "datetime")]
    public DateTime? DocDate { get; set; }
}
