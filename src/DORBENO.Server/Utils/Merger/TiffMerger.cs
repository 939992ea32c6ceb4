/*
 * Joins several TIFF byte arrays into one LZW-compressed multi-page TIFF whose pages follow input
 * order and, within each input, frame order. Every frame is first copied into its own Bitmap, then
 * the first copy starts the output file and the rest are appended to it.
 */
namespace DORBENO.Server.Utils.Merger;

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

public class TiffMerger : IFileMerger
{
    public bool CanMerge(string filesExtension)
    {
        return String.Equals(filesExtension, "tiff", StringComparison.OrdinalIgnoreCase);
    }

    public byte[] Merge(params byte[][] tiffFiles)
    {
        if (tiffFiles == null)
        {
            throw new ArgumentNullException(nameof(tiffFiles), "TIFF files array cannot be null");
        }

        if (tiffFiles.Length == 0)
        {
            throw new ArgumentException("TIFF files array cannot be empty", nameof(tiffFiles));
        }

        var extractedImages = new List<Image>();
        try
        {
            foreach (var tiffData in tiffFiles)
            {
                // Null or empty entries are skipped; the merge fails only if no frame is collected
                // at all.
                if (tiffData is not {Length: > 0}) continue;
                using var tiffMemoryStream = new MemoryStream(tiffData);
                using var originalImage = Image.FromStream(tiffMemoryStream);
                var frameCount = originalImage.GetFrameCount(FrameDimension.Page);
                for (var frameIndex = 0; frameIndex < frameCount; frameIndex++)
                {
                    originalImage.SelectActiveFrame(FrameDimension.Page, frameIndex);
                    // The active frame is copied into a new Bitmap because the source image and
                    // its stream are disposed at the end of this iteration.
                    var frameClone = new Bitmap(originalImage);
                    extractedImages.Add(frameClone);
                }
            }

            if (extractedImages.Count == 0)
            {
                throw new InvalidOperationException("No valid TIFF files found to merge");
            }

            using var outputStream = new MemoryStream();
            var firstImage = extractedImages[0];
            var encoder = GetEncoder(ImageFormat.Tiff);
            var encoderParams = new EncoderParameters(2)
            {
                Param =
                {
                    [0] = new EncoderParameter(Encoder.SaveFlag, (long) EncoderValue.MultiFrame),
                    [1] = new EncoderParameter(Encoder.Compression, (long) EncoderValue.CompressionLZW)
                }
            };

            // The MultiFrame flag makes this Save open a multi-page file that the SaveAdd calls
            // below extend.
            firstImage.Save(outputStream, encoder, encoderParams);
            for (var mergeImageIndex = 1; mergeImageIndex < extractedImages.Count; mergeImageIndex++)
            {
                // Each later image is appended as a new page; for inputs of 3 and 2 frames, this
                // loop runs four times after the first save.
                encoderParams.Param[0] = new EncoderParameter(Encoder.SaveFlag, (long) EncoderValue.FrameDimensionPage);
                firstImage.SaveAdd(extractedImages[mergeImageIndex], encoderParams);
            }

            //	Close the multi-image file
            encoderParams.Param[0] = new EncoderParameter(Encoder.SaveFlag, (long) EncoderValue.Flush);
            firstImage.SaveAdd(encoderParams);
            // The bytes are read only after the Flush save has closed the multi-page file.
            return outputStream.ToArray();
        }
        finally
        {
            // Disposes every copied frame, the first image included, after the output has been
            // written or an error thrown.
            foreach (var image in extractedImages)
            {
                image?.Dispose();
            }
        }
    }

    /// <summary>
    /// Returns the first codec from the decoder list whose FormatID matches the format's Guid, and
    /// throws ArgumentException if none does.
    /// </summary>
    private static ImageCodecInfo GetEncoder(ImageFormat format)
    {
        var codecs = ImageCodecInfo.GetImageDecoders();
        foreach (var codec in codecs)
        {
            if (codec.FormatID == format.Guid)
            {
                return codec;
            }
        }
        throw new ArgumentException($"No encoder found for format: {format}");
    }
}
