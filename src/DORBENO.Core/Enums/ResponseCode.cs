/*
 * Each value equals the matching HTTP status code, so casting to int gives the status to return.
 */
namespace DORBENO.Core.Enums;

public enum ResponseCode : int
{
    OK = 200,
    BadRequest = 400,
    Unauthorized = 401,
    Forbidden = 403,
    NotFound = 404,
    Conflict = 409,
    InternalServerError = 500
}
