/*
 * Gives the numbered review states of a document, from Submitted through Deleted.
 */
namespace DORBENO.Core.Enums;

public enum ATDocumenctReviewStatus
{
    Submitted = 1,
    Draft = 2,
    InProcess = 3,
    PendingApproval = 4,
    Approved = 5,
    Cancelled = 6,
    Rejected = 7,
    Withdrawn = 8,
    Expired = 9,
    Deleted = 10,
}
