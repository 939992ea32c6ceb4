/*
 * Enumerates file extensions by name, without dots; Jpg/Jpeg and Tif/Tiff are separate members.
 */
namespace DORBENO.Importer.Abstractions.Enums;

public enum SupportedExtension
{
    Pdf,
    Xml,
    Doc,
    Docx,
    Docm,
    Rtf,
    Txt,
    Md,
    Html,
    Xls,
    Xlsx,
    Pptx,
    Jpg,
    Jpeg,
    Png,
    Bmp,
    Gif,
    Tif,
    Tiff,
}
