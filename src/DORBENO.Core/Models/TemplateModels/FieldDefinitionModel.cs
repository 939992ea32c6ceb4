namespace DORBENO.Core.Models.TemplateModels;

/// <summary>
/// Folder field definition as message templates read it; its data types are those of <see cref="Enums.FieldDataType"/>.
/// </summary>
public class FieldDefinitionModel
{
    public class FieldDataType : Enums.FieldDataType
    {
    }
}
