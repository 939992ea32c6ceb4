/*
 * One trigger definition of a process and template: its name, order, hook and action kind, a
 * description, and the action settings as text.
 */
using DORBENO.Core.Enums;

namespace DORBENO.Server.Models.TriggerActionModels;

public class ATTriggerDefinition
{
    public int Id { get; set; }
    public int ProcessId { get; set; }
    public int TemplateId { get; set; }
    public string TemplateName { get; set; }
    public string TriggerName { get; set; }
    public int Order { get; set; }
    public ATTriggerHook Hook { get; set; }
    public ATTriggerAction Action { get; set; }
    public string Description { get; set; }
    public string TriggerAction { get; set; }
}
