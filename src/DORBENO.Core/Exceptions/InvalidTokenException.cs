using System;

namespace DORBENO.Core.Exceptions
{
    /// <summary>
    /// Exception type used when a token is invalid, expired, or otherwise unusable.
    /// </summary>
    public class InvalidTokenException : Exception
    {
        /// <summary>
        /// Message only; no inner exception can be attached here.
        /// </summary>
        public InvalidTokenException(string message) : base(message) { }
    }
}
