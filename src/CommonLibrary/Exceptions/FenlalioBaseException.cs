/*
 * An exception that carries a string ErrorCode alongside the message and inner exception handed to
 * Exception.
 */
using System;

namespace Fenlalio.CommonLibrary.Exceptions
{
    public class FenlalioBaseException : Exception
    {
        public FenlalioBaseException(string message, string errorCode, Exception innerException)
            : base(message, innerException)
        {
            ErrorCode = errorCode;
        }

        public string ErrorCode { get; set; }
    }
}
