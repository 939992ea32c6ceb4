/*
 * Converter contract: CanConvert checks an extension, and ConvertAsync converts inputPath into
 * outputPath.
 */
namespace DORBENO.Importer.Abstractions.FileSystem;

public interface IFileConverter
{
    bool CanConvert(string extension);
    Task ConvertAsync(string inputPath, string outputPath, CancellationToken cancellationToken);
}
