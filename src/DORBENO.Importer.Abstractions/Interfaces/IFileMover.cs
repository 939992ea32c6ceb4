/*
 * File moving contract: list a folder's unsupported files with their extensions, and move files
 * either to error or to a processed destination.
 */
using System.IO;

namespace DORBENO.Importer.Abstractions.Interfaces;

public interface IFileMover
{
    IReadOnlyList<(string FilePath, string Extension)> GetUnsupportedFilesFor(string folderPath);
    /// <summary>
    /// searchOption defaults to TopDirectoryOnly when callers leave it out.
    /// </summary>
    void MoveInvalidFilesToError(string folderPath, SearchOption searchOption = SearchOption.TopDirectoryOnly);
    void MoveFilesToError(List<string> sourceFilePaths);
    void MoveFileToProcessed(string sourceFilePath, string destinationPath);
}
