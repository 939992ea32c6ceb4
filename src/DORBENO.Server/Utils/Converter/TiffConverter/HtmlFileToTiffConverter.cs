/*
 * Turns UTF-8 HTML bytes into a multi-page TIFF in stages: the HTML is rendered to a PDF with the
 * Blink engine, each PDF page is rasterised into a 200-dpi bitmap, and the bitmaps are handed to
 * TiffUtilities to build the TIFF. ConvertAsync owns the bitmaps and disposes them once the TIFF
 * is built or its creation fails.
 */
namespace DORBENO.Server.Utils.Converter.TiffConverter;

using System.Drawing;
using System.Text;
using Syncfusion.HtmlConverter;
using Syncfusion.Pdf;
using Syncfusion.PdfToImageConverter;

internal class HtmlFileToTiffConverter : IFileConverter
{
	private static readonly HashSet<string> Extensions = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
	{
		"html",
	};

	public bool CanConvert(string sourceFileExtension, string targetFileExtension)
	{
		return Extensions.Contains(sourceFileExtension) && string.Equals(targetFileExtension, "tiff", StringComparison.OrdinalIgnoreCase);
	}

	public async Task<byte[]> ConvertAsync(byte[] inputFile)
	{
		// Any failure, including the empty-content ArgumentException below, leaves as an
		// InvalidOperationException whose inner exception is the original.
		try
		{
			var htmlContent = Encoding.UTF8.GetString(inputFile);
			if (string.IsNullOrWhiteSpace(htmlContent))
			{
				throw new ArgumentException("HTML content cannot be null or empty.");
			}
			//	Get images from Html conversion
			var images = await ConvertHtmlToImagesAsync(htmlContent);
			// Covers both a null array and the case where no page produced an image stream.
			if (images is not {Length: > 0})
			{
				throw new InvalidOperationException("Failed to convert HTML to images.");
			}

			try
			{
				//	Create Tiff
				return await TiffUtilities.CreateMultiPageTiffAsync(images, 200);
			}
			finally
			{
				// Runs whether or not the TIFF was built, so the bitmaps are released on both
				// paths.
				foreach (var bitmap in images)
				{
					bitmap?.Dispose();
				}
			}
		}
		catch (Exception ex)
		{
			throw new InvalidOperationException("Error converting HTML to TIFF: " + ex.Message, ex);
		}
	}

	private async Task<Bitmap[]> ConvertHtmlToImagesAsync(string htmlContent, int dpi = 200)
	{
		try
		{
			var htmlConverter = new HtmlToPdfConverter(HtmlRenderingEngine.Blink)
			{
				ConverterSettings =
				{
					EnableJavaScript = true,
					EnableHyperLink = false,
					Margin = new Syncfusion.Pdf.Graphics.PdfMargins
					{
						Top = 0,
						Bottom = 0,
						Left = 0,
						Right = 0
					}
				}
			};

			// The second argument is the base URL against which relative references in the HTML
			// are resolved.
			using var document = htmlConverter.Convert(htmlContent, "about:blank");
			if (document == null)
			{
				throw new InvalidOperationException("Failed to convert HTML to PDF.");
			}

			using var pdfStream = new MemoryStream();
			document.Save(pdfStream);
			document.Close(true);
			pdfStream.Position = 0; // Reset stream position for reading

			using var loadedDocument = new Syncfusion.Pdf.Parsing.PdfLoadedDocument(pdfStream);
			var imageStreams = new List<Stream>();
			var bitmaps = new List<Bitmap>();

			// The same stream feeds both PdfLoadedDocument and PdfToImageConverter, so it is
			// rewound again before the second reader uses it.
			pdfStream.Position = 0; // Ensure stream is positioned correctly

			var imageConverter = new PdfToImageConverter(pdfStream);

			for (var pageIndex = 0; pageIndex < loadedDocument.Pages.Count; pageIndex++)
			{
				//	Rendered at the dpi the page is tagged with: the page's size in points times dpi / 72
				var pageSize = loadedDocument.Pages[pageIndex].Size;
				// For example, an A4 page of 595 by 842 points at the default 200 dpi is rendered
				// at about 1653 by 2339 pixels.
				var imageStream = imageConverter.Convert(pageIndex, new Syncfusion.Drawing.SizeF(pageSize.Width * dpi / 72f, pageSize.Height * dpi / 72f), true, true, false);
				if (imageStream != null)
				{
					imageStreams.Add(imageStream);
					//	A copy: its stream is disposed below, before the TIFF is built from the bitmap
					using var pageImage = new Bitmap(imageStream);
					var bitmap = new Bitmap(pageImage);
					// Tags the bitmap with the same dpi used to size its pixels, so its physical
					// size matches the PDF page.
					bitmap.SetResolution(dpi, dpi);
					bitmaps.Add(bitmap);
				}
			}

			// Clean up streams
			foreach (var stream in imageStreams)
			{
				stream?.Dispose();
			}

			return bitmaps.ToArray();
		}
		catch (Exception ex)
		{
			throw new InvalidOperationException("Error converting HTML to images: " + ex.Message, ex);
		}
	}
}
