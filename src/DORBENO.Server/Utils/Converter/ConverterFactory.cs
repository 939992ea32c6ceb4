/*
 * Picks a file converter for a source and target extension pair by asking each registered
 * converter in turn whether it can handle the pair. Each converter is created on first use through
 * Lazy and then reused as one shared instance for every later call.
 */
namespace DORBENO.Server.Utils.Converter;

using PdfConverter;
using TiffConverter;

internal static class ConverterFactory
{
	private static readonly Dictionary<Type, Lazy<IFileConverter>> LazyConverters = new()
	{
		{typeof(HtmlFileToPdfConverter), new Lazy<IFileConverter>(() => new HtmlFileToPdfConverter())},
		{typeof(WordFileToPdfConverter), new Lazy<IFileConverter>(() => new WordFileToPdfConverter())},
		{typeof(ImageFileToPdfConverter), new Lazy<IFileConverter>(() => new ImageFileToPdfConverter())},
		{typeof(TiffFileToPdfConverter), new Lazy<IFileConverter>(() => new TiffFileToPdfConverter())},
		{typeof(XmlFileToPdfConverter), new Lazy<IFileConverter>(() => new XmlFileToPdfConverter())},
		{typeof(HtmlFileToTiffConverter), new Lazy<IFileConverter>(() => new HtmlFileToTiffConverter())},
		{typeof(WordFileToTiffConverter), new Lazy<IFileConverter>(() => new WordFileToTiffConverter())},
		{typeof(ImageFileToTiffConverter), new Lazy<IFileConverter>(() => new ImageFileToTiffConverter())},
		{typeof(PdfFileToTiffConverter), new Lazy<IFileConverter>(() => new PdfFileToTiffConverter())},
		{typeof(XmlFileToTiffConverter), new Lazy<IFileConverter>(() => new XmlFileToTiffConverter())}
	};

	public static IFileConverter CreateConverter(string sourceFileExtension, string targetFileExtension)
	{
		foreach (var lazyConverter in LazyConverters.Values)
		{
			// Reading Value builds this converter if no earlier scan has, so a scan constructs
			// every converter it passes before finding a match.
			var converter = lazyConverter.Value;
			if (converter.CanConvert(sourceFileExtension, targetFileExtension))
			{
				return converter;
			}
		}

		// No registered converter accepts the pair, so callers get null and must check for it.
		return null;
	}
}
