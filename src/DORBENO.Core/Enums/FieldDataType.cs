namespace DORBENO.Core.Enums;

/// <summary>
/// Folder field data types as ATFieldDefinition.DataType (a byte) holds them: the values of
/// <see cref="FieldInstanceType"/> as constants, so they compare with and switch on the byte.
/// </summary>
public class FieldDataType
{
    public const byte Number = (byte)FieldInstanceType.Number;
    public const byte String = (byte)FieldInstanceType.String;
    public const byte Date = (byte)FieldInstanceType.Date;
    public const byte Option = (byte)FieldInstanceType.Option;

    protected FieldDataType()
    {
    }
}
