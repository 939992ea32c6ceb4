// Stand-in for Syncfusion.DocIO's WordDocument: a .docx package read and written with System.IO.Compression, its
// word/document.xml held as XML; text found, replaced and inserted in place. Binary .doc files are not read.
using System.IO.Compression;
using System.Xml.Linq;
using Syncfusion.DocIO;

namespace Syncfusion.DocIO.DLS;

public class WordDocument : IDisposable
{
    private const string DocumentPart = "word/document.xml";
    private readonly List<(string Name, byte[] Data)> _parts = new();
    private readonly XDocument _xml;

    public WordDocument(Stream stream, FormatType type)
    {
        using var copy = new MemoryStream();
        stream.CopyTo(copy);
        var bytes = copy.ToArray();
        if (bytes.Length < 2 || bytes[0] != 'P' || bytes[1] != 'K')
            throw new NotSupportedException("The DocIO stand-in reads Word documents in the .docx format only.");
        using (var zip = new ZipArchive(new MemoryStream(bytes), ZipArchiveMode.Read))
        {
            foreach (var entry in zip.Entries)
            {
                using var data = new MemoryStream();
                using (var entryStream = entry.Open())
                    entryStream.CopyTo(data);
                _parts.Add((entry.FullName, data.ToArray()));
            }
        }
        var document = _parts.FirstOrDefault(p => p.Name == DocumentPart).Data
            ?? throw new InvalidDataException("The package holds no " + DocumentPart + ".");
        _xml = XDocument.Load(new MemoryStream(document));
        Sections = new[] { new WSection(this) };
    }

    internal XElement Body => _xml.Root.Element(Docx.W + "body");

    /// <summary>The stand-in holds the whole body as one section.</summary>
    public IReadOnlyList<WSection> Sections { get; }

    public TextSelection Find(string given, bool caseSensitive, bool wholeWord) =>
        Search(Body.Descendants(Docx.W + "p"), given, caseSensitive, wholeWord);

    /// <summary>Finds the next occurrence, from the given paragraph on.</summary>
    public TextSelection FindNext(WParagraph startTextBodyItem, string given, bool caseSensitive, bool wholeWord) =>
        Search(Body.Descendants(Docx.W + "p").SkipWhile(p => p != startTextBodyItem.Element), given, caseSensitive, wholeWord);

    /// <summary>
    /// The formatType argument is ignored in this stub, and every part is always written back as a
    /// .docx package. Syncfusion's DocIO, by contrast, saves in the format it is asked for.
    /// </summary>
    public void Save(Stream stream, FormatType formatType)
    {
        using var zip = new ZipArchive(stream, ZipArchiveMode.Create, leaveOpen: true);
        foreach (var (name, data) in _parts)
        {
            using var entry = zip.CreateEntry(name).Open();
            if (name == DocumentPart)
                _xml.Save(entry, SaveOptions.DisableFormatting);
            else
                entry.Write(data);
        }
    }

    /// <summary>
    /// This stub's Dispose has an empty body, whereas DocIO's Dispose releases the resources the
    /// document holds.
    /// </summary>
    public void Dispose()
    {
    }

    /// <summary>The text of each paragraph (tables' too) in document order, for the renderer.</summary>
    internal IEnumerable<string> ParagraphTexts() =>
        Body.Descendants(Docx.W + "p").Select(p => string.Concat(Docx.Runs(p).SelectMany(r => r.Elements()).Select(e =>
            e.Name.LocalName switch { "t" => e.Value, "tab" => "\t", "br" or "cr" => "\n", _ => "" })));

    private TextSelection Search(IEnumerable<XElement> paragraphs, string given, bool caseSensitive, bool wholeWord)
    {
        var comparison = caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
        foreach (var paragraph in paragraphs)
        {
            var text = string.Concat(Docx.Runs(paragraph).Select(Docx.TextOf));
            for (var i = text.IndexOf(given, comparison); i >= 0; i = text.IndexOf(given, i + 1, comparison))
            {
                if (!wholeWord || (IsBoundary(text, i - 1) && IsBoundary(text, i + given.Length)))
                    return new TextSelection(this, paragraph, i, text.Substring(i, given.Length));
            }
        }
        return null;
    }

    private static bool IsBoundary(string text, int index) =>
        index < 0 || index >= text.Length || !char.IsLetterOrDigit(text[index]);
}

/// <summary>Found text: a span of a paragraph's text, possibly across several runs.</summary>
public class TextSelection
{
    private readonly WordDocument _document;
    private readonly XElement _paragraph;
    private readonly int _start;
    private readonly string _text;
    private WTextRange _range;

    internal TextSelection(WordDocument document, XElement paragraph, int start, string text)
    {
        _document = document;
        _paragraph = paragraph;
        _start = start;
        _text = text;
    }

    /// <summary>Splits and joins the runs so that the selected text stands in one run, with the first run's formatting.</summary>
    public WTextRange GetAsOneRange() => _range ??= new WTextRange(_document, Join());

    private XElement Join()
    {
        var end = _start + _text.Length;
        var position = 0;
        XElement first = null;
        foreach (var run in Docx.Runs(_paragraph).ToList())
        {
            var text = Docx.TextOf(run);
            var runStart = position;
            position += text.Length;
            if (position <= _start || runStart >= end)
                continue;
            var before = text[..Math.Max(0, _start - runStart)];
            var after = text[Math.Min(text.Length, end - runStart)..];
            if (first == null)
            {
                first = run;
                if (before.Length > 0)
                    run.AddBeforeSelf(Docx.WithText(new XElement(run), before));
                if (after.Length > 0)
                    run.AddAfterSelf(Docx.WithText(new XElement(run), after));
                Docx.WithText(run, _text);
            }
            else if (after.Length > 0)
            {
                Docx.WithText(run, after);
            }
            else
            {
                run.Remove();
            }
        }
        return first;
    }
}
