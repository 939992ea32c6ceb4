/*
 * Gives the numbered content categories a document can have.
 */
namespace DORBENO.Core.Enums;

public enum ATContentType
{
    Contract = 1,
    MISC = 2,
    Quote = 3,
    Receipt = 4,

    SupportingDocument = 5,
    Waiver = 6,
    UrgentRequest = 7,
}
