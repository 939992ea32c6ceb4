/*
 * Encodes one or more GDI+ bitmaps as a TIFF byte array, first stamping each with the given
 * resolution, 200 dpi by default. A single bitmap is saved with the default TIFF encoder settings.
 * Several bitmaps are written as LZW-compressed pages of one file.
 */
using System.Drawing;
using System.Drawing.Imaging;

namespace DORBENO.Server.Utils.Converter.TiffConverter;

internal static class TiffUtilities
{
    public static async Task<byte[]> CreateMultiPageTiffAsync(Bitmap[] bitmaps, int dpi = 200)
    {
        if (bitmaps == null || bitmaps.Length == 0)
        {
            throw new ArgumentException("Bitmaps array cannot be null or empty.");
        }

        using var outputStream = new MemoryStream();

        // The codec is looked up even on the single-bitmap path, so a missing TIFF codec fails
        // both paths.
        var tiffCodec = ImageCodecInfo.GetImageDecoders()
            .FirstOrDefault(codec => codec.FormatID == ImageFormat.Tiff.Guid);

        if (tiffCodec == null)
        {
            throw new InvalidOperationException("TIFF codec not found.");
        }

        if (bitmaps.Length == 1)
        {
            bitmaps[0].SetResolution(dpi, dpi);
            bitmaps[0].Save(outputStream, ImageFormat.Tiff);
        }
        else
        {
            // Multi-page output needs this order: save the first bitmap with MultiFrame, SaveAdd
            // each further page with FrameDimensionPage, then SaveAdd with Flush to close the
            // file. For example, three bitmaps give one Save, two page SaveAdds and the flush.
            var encoderParams = new EncoderParameters(2);
            encoderParams.Param[0] = new EncoderParameter(Encoder.SaveFlag, (long)EncoderValue.MultiFrame);
            encoderParams.Param[1] = new EncoderParameter(Encoder.Compression, (long)EncoderValue.CompressionLZW);

            bitmaps[0].SetResolution(dpi, dpi);
            bitmaps[0].Save(outputStream, tiffCodec, encoderParams);

            for (int i = 1; i < bitmaps.Length; i++)
            {
                bitmaps[i].SetResolution(dpi, dpi);
                encoderParams.Param[0] = new EncoderParameter(Encoder.SaveFlag, (long)EncoderValue.FrameDimensionPage);
                bitmaps[0].SaveAdd(bitmaps[i], encoderParams);
            }

            encoderParams.Param[0] = new EncoderParameter(Encoder.SaveFlag, (long)EncoderValue.Flush);
            bitmaps[0].SaveAdd(encoderParams);

            encoderParams.Dispose();
        }

        var outputArray = outputStream.ToArray();
        if (outputArray.Length == 0)
        {
            throw new InvalidOperationException("TIFF conversion resulted in empty file.");
        }

        return await Task.FromResult(outputArray);
    }
}
