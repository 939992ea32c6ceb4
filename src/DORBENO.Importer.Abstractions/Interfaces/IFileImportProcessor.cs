/*
 * Entry contract for processing the import directory, cancellable through stoppingToken.
 */
namespace DORBENO.Importer.Abstractions.Interfaces;

public interface IFileImportProcessor
{
    Task ProcessImportDirectory(CancellationToken stoppingToken);
}
