/*
 * Names the kinds of workflow event step. Each member except Unknown has a Description attribute
 * holding its display text.
 */
using System.ComponentModel;

namespace DORBENO.Core.Enums;

public enum ATEventType
{
    /// <summary>
    /// Start is 0 and therefore also the default value of an unset field.
    /// </summary>
    [Description("Start")]
    Start = 0,
    [Description("Stop")]
    Stop = 1,
    [Description("Queue")]
    Queue = 2,
    [Description("User")]
    User = 3,
    [Description("Tracking")]
    Tracking = 4,
    [Description("Print")]
    Print = 5,
    [Description("Mail")]
    Mail = 6,
    [Description("Server")]
    Server = 7,
    [Description("Decision")]
    Decision = 8,
    [Description("SQL")]
    SQL = 9,
    [Description("Code")]
    Code = 10,
    [Description("Timer")]
    Timer = 11,
    [Description("FAX")]
    FAX = 12,
    [Description("Set Data")]
    SetData = 13,
    [Description("Rule")]
    Rule = 14,
    [Description("Export")]
    Export = 15,
    [Description("Call SubProcess")]
    CallSubProcess = 16,
    [Description("Convert")]
    Convert = 17,

    /// <summary>
    /// Unknown stands apart from the run 0 to 17 and is the only member with no Description
    /// attribute.
    /// </summary>
    Unknown = 999
}
