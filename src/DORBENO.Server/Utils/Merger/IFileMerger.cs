/*
 * Contract for mergers that check a shared file extension and combine several byte arrays into
 * one.
 */
namespace DORBENO.Server.Utils.Merger
{
    public interface IFileMerger
    {
        bool CanMerge(string filesExtension);
        byte[] Merge(params byte[][] filesToMerge);
    }
}
