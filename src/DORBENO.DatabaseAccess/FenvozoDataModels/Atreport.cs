/*
 * Maps ATReport, a named report whose SQL text is held in SqlCode, with an IsActive flag. The
 * unique index stops two reports from sharing a Name.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace DORBENO.DatabaseAccess.FenvozoDataModels;

[Table("ATReport")]
[Index("Name", Name = "UQ_ATReport_Name", IsUnique = true)]
public partial class Atreport
{
    [Key]
    public int ReportId { get; set; }

    [StringLength(50)]
    public string? Name { get; set; }

    [StringLength(255)]
    public string? Description { get; set; }

    /// <summary>
    /// The column length caps the stored SQL at 1024 characters.
    /// </summary>
    [StringLength(1024)]
    public string? SqlCode { get; set; }

    public bool IsActive { get; set; }
}
