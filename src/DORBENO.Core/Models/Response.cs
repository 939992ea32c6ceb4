namespace DORBENO.Core.Models;

/// <summary>
/// Result of a service call: the data, whether it succeeded and an optional message.
/// </summary>
public class Response<T>
{
    public T Result { get; set; }
    public bool Success { get; set; }
    public string Message { get; set; }

    public Response(T result, bool success = true, string message = null)
    {
        Result = result;
        Success = success;
        Message = message;
    }

    public Response(bool success, T data, string message = null)
        : this(data, success, message)
    {
    }
}
