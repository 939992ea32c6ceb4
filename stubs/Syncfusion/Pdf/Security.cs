// Stand-in for Syncfusion.Pdf.Security: a signature added to a loaded document, signed when the document is saved by
// its ComputeHash handler (PDFsharp writes the signature field, dictionary and byte range).
using Syncfusion.Drawing;
using Syncfusion.Pdf.Parsing;

namespace Syncfusion.Pdf.Security;

/// <summary>A signing certificate; the callers sign through ComputeHash and pass none.</summary>
public class PdfCertificate
{
}

public enum CryptographicStandard
{
    CADES
}

public enum DigestAlgorithm
{
    SHA256
}

public class PdfSignatureSettings
{
    public CryptographicStandard CryptographicStandard { get; set; }
    public DigestAlgorithm DigestAlgorithm { get; set; }
}

public delegate void PdfSignatureEventHandler(object sender, PdfSignatureEventArgs ars);

public class PdfSignatureEventArgs : EventArgs
{
    /// <summary>The bytes to sign.</summary>
    public byte[] Data { get; internal init; }

    /// <summary>The signature (CMS) the handler gives for Data.</summary>
    public byte[] SignedData { get; set; }
}

public class PdfSignature
{
    public PdfSignature(PdfLoadedDocument document, PdfPageBase page, PdfCertificate certificate, string signatureName)
    {
        Page = page;
        Name = signatureName;
        document.Signatures.Add(this);
    }

    internal PdfPageBase Page { get; }
    internal string Name { get; }

    public RectangleF Bounds { get; set; }
    public PdfSignatureSettings Settings { get; } = new();
    public string Reason { get; set; }
    public string ContactInfo { get; set; }

    public event PdfSignatureEventHandler ComputeHash;

    internal byte[] Sign(byte[] data)
    {
        var args = new PdfSignatureEventArgs { Data = data };
        ComputeHash?.Invoke(this, args);
        return args.SignedData ?? Array.Empty<byte>();
    }
}
