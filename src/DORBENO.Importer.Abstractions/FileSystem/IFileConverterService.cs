/*
 * Per-process PDF conversion contract: both methods take a processId, and conversion reports its
 * outcome as a bool.
 */
namespace DORBENO.Importer.Abstractions.FileSystem;

public interface IFileConverterService
{
    Task<bool> TryConvertToPdfAsync(string inputPath, string outputPath, int processId, CancellationToken cancellationToken);
    Task<bool> ShouldConvertAsync(string extension, int processId);
}
