using System;

namespace DORBENO.Core.Exceptions
{
    /// <summary>
    /// Exception type for validation errors.
    /// Can be caught by ExceptionHandlingMiddleware and mapped to an HTTP response.
    /// </summary>
    public class ValidationException : Exception
    {
        /// <summary>
        /// Files also importing System.ComponentModel.DataAnnotations must qualify this name.
        /// </summary>
        public ValidationException(string message) : base(message) { }
    }
}
