/*
 * Names the object kinds that rights can apply to, numbered implicitly from 0 to 6.
 */
namespace DORBENO.Core.Enums;

public enum ObjectType : int
{
    TheSystem, // all applications rights
    Process,
    Queue,
    Button,
    FolderField,
    DocumentField,
    DocumentCabinet
}
