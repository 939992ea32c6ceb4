using System;

namespace DORBENO.Core.Exceptions
{
    /// <summary>
    /// Custom exception type for unhandled backend errors.
    /// You might catch this in middleware or logging layers to return a generic 500 response.
    /// </summary>
    public class InternalServerErrorException : Exception
    {
        /// <summary>
        /// Only a message can be given; this type carries no inner exception.
        /// </summary>
        public InternalServerErrorException(string message) : base(message) { }
    }
}
