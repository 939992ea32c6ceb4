// Stand-in for Syncfusion.Pdf.Barcode: a QR code made by QRCoder and drawn on the page as a PNG image.
using PdfSharp.Drawing;
using QRCoder;
using Syncfusion.Drawing;

namespace Syncfusion.Pdf.Barcode;

/// <summary>Numbered as QRCoder's ECC levels (L, M, Q, H).</summary>
public enum PdfErrorCorrectionLevel
{
    Medium = 1
}

public class PdfBarcodeQuietZones
{
    public float All { get; set; }
}

public class PdfQRBarcode
{
    public string Text { get; set; }

    /// <summary>Width of one module in points, where no Size is given.</summary>
    public float XDimension { get; set; } = 1;

    public PdfErrorCorrectionLevel ErrorCorrectionLevel { get; set; }
    public PdfBarcodeQuietZones QuietZone { get; set; } = new();
    public SizeF Size { get; set; }

    public void Draw(PdfPageBase page, PointF location)
    {
        using var generator = new QRCodeGenerator();
        using var data = generator.CreateQrCode(Text ?? string.Empty, (QRCodeGenerator.ECCLevel)(int)ErrorCorrectionLevel);
        var quietZone = QuietZone.All > 0;
        var png = new PngByteQRCode(data).GetGraphic(10, [0, 0, 0, 255], [255, 255, 255, 255], quietZone);
        var modules = data.ModuleMatrix.Count - (quietZone ? 0 : 8);
        var image = XImage.FromStream(new MemoryStream(png));
        image.Interpolate = false;
        var width = Size.Width > 0 ? Size.Width : modules * XDimension;
        var height = Size.Height > 0 ? Size.Height : modules * XDimension;
        page.Graphics.DrawImage(image, location.X, location.Y, width, height);
    }
}
