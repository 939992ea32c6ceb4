using System;
using Microsoft.AspNetCore.Http;

namespace DORBENO.Core.Exceptions
{
    /// <summary>
    /// Exception type for 404 Not Found errors.
    /// Can be caught by ExceptionHandlingMiddleware and mapped to an HTTP response. 
    /// </summary>
    public class NotFoundException : Exception
    {
        /// <summary>
        /// The message is the only data this exception carries.
        /// </summary>
        public NotFoundException(string message) : base(message) { }
    }
}
