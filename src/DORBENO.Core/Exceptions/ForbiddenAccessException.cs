using System;
using Microsoft.AspNetCore.Http;

namespace DORBENO.Core.Exceptions
{
    /// <summary>
    /// Exception type for 403 Forbidden errors. 
    /// Can be caught by ExceptionHandlingMiddleware and mapped to an HTTP response.
    /// </summary>
    public class ForbiddenAccessException : Exception
    {
        public ForbiddenAccessException(string message) : base(message) { }
        
        /// <summary>
        /// Without a message, the fixed text "Access is forbidden." is used.
        /// </summary>
        public ForbiddenAccessException() : base("Access is forbidden.") { }
    }
}
