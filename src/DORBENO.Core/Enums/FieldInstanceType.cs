/*
 * Gives the stored kind of a field value, using a byte underlying type.
 */
namespace DORBENO.Core.Enums;

public enum FieldInstanceType : byte
{
    /// <summary>
    /// Values are not contiguous, so 2 to 4 match no member.
    /// </summary>
    Number = 1,
    String = 5,
    Date = 6,
    Option = 7
}
