/*
 * Maps ATEventTriggerDefinition, which ties a process, a template, a trigger hook and a trigger
 * action together under a name. All four foreign keys are non-nullable ints, so EF Core treats
 * each of those relationships as required.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace DORBENO.DatabaseAccess.FenvozoDataModels;

[Table("ATEventTriggerDefinition")]
public class AteventTriggerDefinition
{
    [Key]
    public int Id { get; set; }

    public int ProcessId { get; set; }

    public int TemplateId { get; set; }

    [StringLength(255)]
    public string? TriggerName { get; set; }

    public int HookId { get; set; }

    public int ActionId { get; set; }

    [StringLength(255)]
    public string? Description { get; set; }

    /// <summary>
    /// TriggerAction has no StringLength, so unlike the 255-character name and description it has
    /// no declared maximum length. It is a separate column from the Action navigation, which
    /// follows ActionId.
    /// </summary>
    public string? TriggerAction { get; set; }

    [ForeignKey("ActionId")]
    [InverseProperty("AteventTriggerDefinitions")]
    public virtual AttriggerAction Action { get; set; } = null!;

    [ForeignKey("HookId")]
    [InverseProperty("AteventTriggerDefinitions")]
    public virtual AttriggerHook Hook { get; set; } = null!;

    [ForeignKey("ProcessId")]
    [InverseProperty("AteventTriggerDefinitions")]
    public virtual AtprocessDefinition Process { get; set; } = null!;

    [ForeignKey("TemplateId")]
    [InverseProperty("AteventTriggerDefinitions")]
    public virtual Attemplate Template { get; set; } = null!;
}
