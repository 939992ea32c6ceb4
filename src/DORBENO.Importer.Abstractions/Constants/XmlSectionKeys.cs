/*
 * String constants naming the XML sections: root, process, folder and document.
 */
namespace DORBENO.Importer.Abstractions.Constants;

public static class XmlSectionKeys
{
    public const string Root = "ROOT";
    public const string Process = "PROCESS";
    public const string Folder = "FOLDER";
    public const string Document = "DOCUMENT";
}
