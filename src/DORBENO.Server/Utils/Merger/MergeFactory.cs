/*
 * Returns the shared merger, PDF or TIFF, whose CanMerge accepts the given extension, creating it
 * lazily on first use, or null when neither matches.
 */
namespace DORBENO.Server.Utils.Merger;

public static class MergeFactory
{
	private static readonly Dictionary<Type, Lazy<IFileMerger>> LazyMergers = new()
	{
		{typeof(PdfMerger), new Lazy<IFileMerger>(() => new PdfMerger())},
		{typeof(TiffMerger), new Lazy<IFileMerger>(() => new TiffMerger())}
	};

	public static IFileMerger CreateMerger(string fileExtension)
	{
		foreach (var lazyMerger in LazyMergers.Values)
		{
			var merger = lazyMerger.Value;
			if (merger.CanMerge(fileExtension))
			{
				return merger;
			}
		}

		return null;
	}
}
