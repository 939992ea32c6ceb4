/*
 * XML validation contract; the level arrives as a string, not as XmlValidationLevel.
 */
namespace DORBENO.Importer.Abstractions.Interfaces;

public interface IXmlValidator
{ 
    bool ValidateXml(string xmlFilePath, string validationLevel);
}
