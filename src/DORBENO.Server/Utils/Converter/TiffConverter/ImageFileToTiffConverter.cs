/*
 * Converts one JPEG or PNG into a single-page TIFF. The bytes are decoded as a System.Drawing
 * Bitmap, which is passed alone to TiffUtilities, where it is tagged at 200 dpi. The accepted
 * extensions are the ConvertibleFileTypes names in lowercase, and only the target spelling tiff
 * matches. Errors are rethrown as InvalidOperationException.
 */
using DORBENO.Server.Enums;
using System.Drawing;
using System.Drawing.Imaging;

namespace DORBENO.Server.Utils.Converter.TiffConverter;

internal class ImageFileToTiffConverter : IFileConverter
{
    private static readonly HashSet<string> Extensions = new(StringComparer.OrdinalIgnoreCase)
    {
        ConvertibleFileTypes.jpeg.ToString().ToLowerInvariant(),
        ConvertibleFileTypes.jpg.ToString().ToLowerInvariant(),
        ConvertibleFileTypes.png.ToString().ToLowerInvariant()
    };

    public bool CanConvert(string sourceFileExtension, string targetFileExtension) =>
        Extensions.Contains(sourceFileExtension) &&
        string.Equals(targetFileExtension, "tiff", StringComparison.OrdinalIgnoreCase);

    public async Task<byte[]> ConvertAsync(byte[] inputFile)
    {
        try
        {
            using var inputStream = new MemoryStream(inputFile);
            using var inputImage = new Bitmap(inputStream);

            Bitmap[] images = { inputImage };
            return await TiffUtilities.CreateMultiPageTiffAsync(images);
        }
        catch (Exception ex)
        {
            throw new InvalidOperationException("Error converting image to TIFF: " + ex.Message, ex);
        }
    }
}
