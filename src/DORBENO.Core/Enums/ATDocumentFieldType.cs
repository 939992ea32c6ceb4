/*
 * Names the data types a document field can hold, with Description attributes giving display text.
 */
using System.ComponentModel;

namespace DORBENO.Core.Enums;

public enum ATDocumentFieldType
{
    [Description("Boolean")]
    Boolean = 1,
    [Description("Integer")]
    Integer = 2,
    [Description("Number")]
    Number = 3,
    [Description("Date")]
    Date = 4,
    [Description("String")]
    String = 5
}
