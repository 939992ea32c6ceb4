/*
 * Lowercase file type names with no explicit values, so they number from zero.
 */
namespace DORBENO.Server.Enums
{
    public enum ConvertibleFileTypes
    {
        doc,
        docx,
        html,
        jpeg,
        jpg,
        pdf,
        png,
        tif,
        tiff,
        xml
    }
}
