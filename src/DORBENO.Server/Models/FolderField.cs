/*
 * A name and value string pair, both empty unless set through the properties or the constructor.
 */
namespace DORBENO.Server.Models;

public class FolderField
{
    public string Name { get; set; } = string.Empty;
    public string Value { get; set; } = string.Empty;

    public FolderField() { }

    public FolderField(string name, string value)
    {
        Name = name;
        Value = value;
    }
}
