// Stand-in for Syncfusion.Pdf.Parsing: an existing PDF loaded for drawing on, signing, importing and saving, through PDFsharp;
// its form lists the signature fields found in the file.
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using PdfSharp.Pdf.Advanced;
using PdfSharp.Pdf.Annotations;
using PdfSharp.Pdf.IO;
using PdfSharp.Pdf.Signatures;
using Syncfusion.Pdf.Interactive;
using Syncfusion.Pdf.Security;
using SharpPage = PdfSharp.Pdf.PdfPage;

namespace Syncfusion.Pdf.Parsing;

public class PdfLoadedDocument : IDisposable
{
    private readonly byte[] _bytes;
    internal readonly PdfSharp.Pdf.PdfDocument Inner;
    internal readonly List<PdfSignature> Signatures = new();
    private PdfSharp.Pdf.PdfDocument _importSource;

    public PdfLoadedDocument(Stream file)
    {
        StandIn.EnsureFonts();
        using var copy = new MemoryStream();
        file.CopyTo(copy);
        _bytes = copy.ToArray();
        Inner = PdfReader.Open(new MemoryStream(_bytes), PdfDocumentOpenMode.Modify);
        Pages = new PdfLoadedPageCollection(Inner);
        if (Inner.Internals.Catalog.Elements.ContainsKey("/AcroForm"))
            Form = new PdfLoadedForm(Inner, Pages);
    }

    public PdfLoadedPageCollection Pages { get; }

    /// <summary>The document's form, or null where the file has none.</summary>
    public PdfLoadedForm Form { get; }

    /// <summary>The file as loaded, opened for importing its pages into another document.</summary>
    internal PdfSharp.Pdf.PdfDocument ImportSource =>
        _importSource ??= PdfReader.Open(new MemoryStream(_bytes), PdfDocumentOpenMode.Import);

    /// <summary>Saves the document; each signature added is signed by its ComputeHash handler over the saved file's byte range.</summary>
    public void Save(Stream stream)
    {
        Pages.FlushGraphics();
        StandIn.MarkUnlicensed(Inner);
        foreach (var signature in Signatures)
        {
            var bounds = signature.Bounds;
            var page = signature.Page.Inner;
            DigitalSignatureHandler.ForDocument(Inner, new Signer(signature, _bytes), new DigitalSignatureOptions
            {
                Reason = signature.Reason,
                ContactInfo = signature.ContactInfo,
                PageIndex = Array.IndexOf(Inner.Pages.Cast<SharpPage>().ToArray(), page),
                // Bounds are from the page's top left; a PDF rectangle is from its bottom left.
                Rectangle = new XRect(bounds.X, page.Height.Point - bounds.Y - bounds.Height, bounds.Width, bounds.Height),
                AppearanceHandler = new NoAppearance()
            });
        }
        Inner.Save(stream, false);
    }

    public void Dispose()
    {
        Inner.Dispose();
        _importSource?.Dispose();
    }

    /// <summary>A signature field shows nothing of its own, as Syncfusion's does without an appearance drawn.</summary>
    private sealed class NoAppearance : IAnnotationAppearanceHandler
    {
        public void DrawAppearance(XGraphics gfx, XRect rect)
        {
        }
    }

    /// <summary>Hands PDFsharp's signing request to the signature's ComputeHash handler.</summary>
    private sealed class Signer(PdfSignature signature, byte[] loadedBytes) : IDigitalSigner
    {
        public string CertificateName => signature.Name;

        // The size is reserved before the byte range exists: the handler is asked once over the file as loaded.
        public Task<int> GetSignatureSizeAsync() => Task.FromResult(signature.Sign(loadedBytes).Length + 64);

        public Task<byte[]> GetSignatureAsync(Stream stream)
        {
            var range = new byte[stream.Length];
            stream.Position = 0;
            stream.ReadExactly(range);
            return Task.FromResult(signature.Sign(range));
        }
    }
}

public class PdfLoadedPageCollection
{
    private readonly PdfLoadedPage[] _pages;

    internal PdfLoadedPageCollection(PdfSharp.Pdf.PdfDocument document) =>
        _pages = document.Pages.Cast<SharpPage>().Select(p => new PdfLoadedPage(p)).ToArray();

    public int Count => _pages.Length;

    public PdfPageBase this[int index] => _pages[index];

    internal PdfLoadedPage Find(SharpPage inner) => _pages.FirstOrDefault(p => p.Inner == inner);

    internal void FlushGraphics()
    {
        foreach (var page in _pages)
            page.FlushGraphics();
    }
}

/// <summary>A page of a loaded document; its graphics draw in points from the page's top left.</summary>
public class PdfLoadedPage : PdfPageBase
{
    internal PdfLoadedPage(SharpPage inner) : base(inner, 0, 0)
    {
    }
}

public class PdfLoadedForm
{
    internal PdfLoadedForm(PdfSharp.Pdf.PdfDocument document, PdfLoadedPageCollection pages)
    {
        // A signature field is merged with its widget annotation: its page is the one whose /Annots hold it.
        foreach (var field in document.AcroForm.Fields.Elements.Select(item => (item as PdfReference)?.Value as PdfDictionary))
        {
            if (field?.Elements.GetName("/FT") != "/Sig")
                continue;
            var page = document.Pages.Cast<SharpPage>().FirstOrDefault(p =>
                p.Elements.GetArray("/Annots")?.Elements.OfType<PdfReference>().Any(r => r.Value == field) == true);
            Fields.Add(new PdfLoadedSignatureField(page == null ? null : pages.Find(page)));
        }
    }

    /// <summary>The form's fields (the stand-in reads the signature fields).</summary>
    public List<PdfField> Fields { get; } = new();
}

public class PdfLoadedSignatureField : PdfField
{
    internal PdfLoadedSignatureField(PdfPageBase page) => Page = page;

    public PdfPageBase Page { get; }
}
