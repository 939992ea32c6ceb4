/*
 * Four byte-backed merge orders, by document name or document order, each ascending or descending.
 */
namespace DORBENO.Server.Enums
{
    public enum MergeOrder : byte
    {
        DocumentNameAsc = 1,
        DocumentNameDesc = 2,
        DocumentOrderAsc = 3,
        DocumentOrderDesc = 4,
    }
}
