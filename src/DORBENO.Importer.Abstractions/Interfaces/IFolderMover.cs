/*
 * Folder moving contract: send an invalid folder to an error location, or a processed folder to a
 * backup location.
 */
namespace DORBENO.Importer.Abstractions.Interfaces;

public interface IFolderMover
{
    void MoveInvalidFolderToError(string folderPath, string errorLocation);
    void MoveProcessedFolder(string folderPath, string backupLocation);
}
