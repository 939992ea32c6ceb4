using System.ComponentModel;

namespace DORBENO.Server.Enums
{
    /// <summary>
    /// Values start at 1, so a zero default matches no named font. Description holds display text
    /// that differs from the member name.
    /// </summary>
    public enum ATBarcodeFont : int
    {
        [Description("Libre Barcode 128")]
        LibreBarcode128 = 1,
        [Description("3 of 9 Barcode")]
        ThreeOfNineBarcode = 2,
        [Description("Code 2 of 5 intervaled")]
        Code2Of5Intervaled = 3,
        [Description("CodabarMedium")]
        CodabarMedium = 4,
        [Description("CodabarLarge")]
        CodabarLarge = 5,
        /// <summary>
        /// Stands for European Article Number, now known as the International Article Number, is an eight or thirteen-digit barcode marking product packaging in the form of machine-readable bars.
        /// </summary>
        [Description("EAN-13")]
        EAN13 = 6
    }
}
