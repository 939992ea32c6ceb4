/*
 * Contract for converters that check a source and target extension pair, with tiff as the default
 * target, and convert raw bytes.
 */
using System.Threading.Tasks;

namespace DORBENO.Server.Utils.Converter
{
    public interface IFileConverter
    {
        bool CanConvert(string sourceFileExtension, string targetFileExtension = "tiff");

        Task<byte[]> ConvertAsync(byte[] inputFile);
    }
}
