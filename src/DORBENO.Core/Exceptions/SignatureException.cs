using System;
using System.Runtime.Serialization;

namespace DORBENO.Core.Exceptions
{
    /// <summary>
    /// Exception type for signature errors.
    /// Can be caught by ExceptionHandlingMiddleware and mapped to an HTTP response.
    /// </summary>
    public class SignatureException : Exception
    {
        /// <summary>
        /// With no message, the text comes from the base Exception default.
        /// </summary>
        public SignatureException() {  }

        public SignatureException(string message)
            : base(message) { }

        /// <summary>
        /// Keeps the underlying failure available as InnerException.
        /// </summary>
        public SignatureException(string message, Exception inner)
            : base(message, inner) { }

        protected SignatureException(SerializationInfo info, StreamingContext context) { }
    }
}
