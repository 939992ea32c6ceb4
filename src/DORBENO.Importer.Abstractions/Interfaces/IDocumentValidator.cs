/*
 * Validation contract returning true or false for the PDF at pdfFilePath.
 */
namespace DORBENO.Importer.Abstractions.Interfaces;

public interface IDocumentValidator
{
    bool ValidatePdf(string pdfFilePath);
}
