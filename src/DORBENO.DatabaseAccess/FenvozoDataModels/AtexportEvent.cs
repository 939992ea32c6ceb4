/*
 * Maps ATExportEvent, which attaches an export template to an event definition at a position given
 * by Order.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace DORBENO.DatabaseAccess.FenvozoDataModels;

/// <summary>
/// Trigger templates follow the same unique rule: one row per event, template and Order. Attaching
/// template 7 to event 5 twice therefore needs two Order values, such as 1 and 2.
/// </summary>
[Table("ATExportEvent")]
[Index("EventId", "TemplateId", "Order", Name = "UK_ATExportEvent_EventId_TemplateId_Order", IsUnique = true)]
public class AtexportEvent
{
    [Key]
    public int Id { get; set; }

    public int EventId { get; set; }

    public int TemplateId { get; set; }

    public int Order { get; set; }

    [StringLength(500)]
    public string? Description { get; set; }

    [ForeignKey("EventId")]
    [InverseProperty("AtexportEvents")]
    public virtual AteventDefinition Event { get; set; } = null!;

    [ForeignKey("TemplateId")]
    [InverseProperty("AtexportEvents")]
    public virtual Attemplate Template { get; set; } = null!;
}
