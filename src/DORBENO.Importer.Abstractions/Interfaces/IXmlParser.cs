/*
 * Parses an XML file into nested string dictionaries, given existingData to update; the flag, off
 * by default, concerns missed sections.
 */
namespace DORBENO.Importer.Abstractions.Interfaces;

public interface IXmlParser
{
    Dictionary<string, Dictionary<string, string>> ParseAndUpdateXml(string xmlFilePath, Dictionary<string, Dictionary<string, string>> existingData, bool warningLoginOfMissedSectionInXML = false);
}
