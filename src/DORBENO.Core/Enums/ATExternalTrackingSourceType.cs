/*
 * Says where an external tracking value comes from: a system value of a process, queue or event
 * definition, a folder field, or typed text.
 */
using System.ComponentModel;

namespace DORBENO.Core.Enums;

public enum ATExternalTrackingSourceType
{
    [Description("Process, Queue, or Event Definition - System Value")]
    PDSystemValue = 1,
    [Description("Folder Field")]
    FolderField = 2,
    [Description("Text Entry")]
    TextEntry = 3
}
