/*
 * Two byte-backed export kinds numbered from one, so zero matches neither.
 */
namespace DORBENO.Server.Enums
{
    public enum ExportType : byte
    {
        Documents = 1,
        Fields = 2,
    }
}
