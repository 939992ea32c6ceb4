/*
 * File helper contract: make sure a directory exists, given a logContext string, and produce a
 * unique destination path from basePath.
 */
namespace DORBENO.Importer.Abstractions.Interfaces;

public interface IFileHelper
{
    void EnsureDirectoryExists(string directoryPath, string logContext);
    string GetUniqueDestinationPath(string basePath);
}
