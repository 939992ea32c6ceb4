/*
 * Maps ATConvertEvent, an ordered link between an event definition and a template. Both foreign
 * keys are required.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata;

namespace DORBENO.DatabaseAccess.FenvozoDataModels;

/// <summary>
/// The unique index on (EventId, TemplateId, Order) rejects a second row with the same three
/// values, such as (5, 2, 1) twice. A different Order for the same event and template is allowed.
/// </summary>
[Table("ATConvertEvent")]
[Index("EventId", "TemplateId", "Order", Name = "UK_ATConvertEvent_EventId_TemplateId_Order", IsUnique = true)]
public class AtconvertEvent
{
    [Key]
    public int Id { get; set; }

    public int EventId { get; set; }

    public int TemplateId { get; set; }

    public int Order { get; set; }

    [StringLength(500)]
    public string Description { get; set; } = null!;

    [ForeignKey("EventId")]
    [InverseProperty("AtconvertEvents")]
    public virtual AteventDefinition Event { get; set; } = null!;

    [ForeignKey("TemplateId")]
    [InverseProperty("AtconvertEvents")]
    public virtual Attemplate Template { get; set; } = null!;
}
