using System;
using Microsoft.AspNetCore.Http;

namespace DORBENO.Core.Exceptions
{
    /// <summary>
    /// Exception type for unauthorized access errors.
    /// Can be caught by ExceptionHandlingMiddleware and mapped to an HTTP response.
    /// </summary>
    public class UnauthorizedAccessException : Exception
    {
        /// <summary>
        /// Inside this namespace the name resolves here, not to System.UnauthorizedAccessException.
        /// </summary>
        public UnauthorizedAccessException(string message) : base(message) { }
    }
}
