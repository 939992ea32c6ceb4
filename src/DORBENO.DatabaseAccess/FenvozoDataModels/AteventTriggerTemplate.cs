/*
 * Maps ATEventTriggerTemplate, which attaches a template to an event definition at a position
 * given by Order, with a flag to switch the attachment on or off.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace DORBENO.DatabaseAccess.FenvozoDataModels;

/// <summary>
/// A template can attach to the same event more than once only with different Order values: event 5
/// with template 7 at Order 1 and at Order 2 is allowed, but a second Order 1 row is rejected.
/// </summary>
[Table("ATEventTriggerTemplate")]
[Index("EventId", "TemplateId", "Order", Name = "UK_ATEventTriggerTemplate_EventId_TemplateId_Order", IsUnique = true)]
public class AteventTriggerTemplate
{
    [Key]
    public int Id { get; set; }

    public int EventId { get; set; }

    public int TemplateId { get; set; }

    public int Order { get; set; }

    public bool Enabled { get; set; }

    [StringLength(500)]
    public string? Description { get; set; }

    [ForeignKey("EventId")]
    [InverseProperty("AteventTriggerTemplates")]
    public virtual AteventDefinition Event { get; set; } = null!;

    [ForeignKey("TemplateId")]
    [InverseProperty("AteventTriggerTemplates")]
    public virtual Attemplate Template { get; set; } = null!;
}
