/*
 * Asynchronous cleanup contract taking an archive path and a cancellation token.
 */
namespace DORBENO.Importer.Abstractions.Interfaces;
public interface IFileCleaner
{
    Task CleanupAsync(string archivePath, CancellationToken cancellationToken);

}
