using DORBENO.Core.Enums;

namespace DORBENO.Core.Models;

/// <summary>
/// Result of a service call carrying an HTTP-like <see cref="Enums.ResponseCode"/>.
/// </summary>
public class CodeResponse<T>
{
    public ResponseCode ResponseCode { get; set; }
    public string Message { get; set; }
    public T Data { get; set; }
    public string ErrorMessage { get; set; }
    public string AdditionalData { get; set; }

    public CodeResponse(ResponseCode responseCode, string message = null, T data = default,
        string errorMessage = null, string additionalData = null)
    {
        ResponseCode = responseCode;
        Message = message;
        Data = data;
        ErrorMessage = errorMessage;
        AdditionalData = additionalData;
    }
}
