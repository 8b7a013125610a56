/*
 * An IgnoreSandboxException that carries an error message, an optional numeric code and an
 * optional inner exception as properties that only the constructors set. None of the constructors
 * passes the text to the base Exception, so Message keeps the default text and ErrorMessage holds
 * the real one.
 */
using System;
using RalraVan.Gestion.Core.Models;

namespace RalraVan.Gestion.Core.Exceptions
{
    public class CustomIgnoreSandboxException : IgnoreSandboxException
    {
        public CustomIgnoreSandboxException(string errorMessage)
        {
            ErrorMessage = errorMessage;
        }
        public CustomIgnoreSandboxException(string errorMessage, int errorCode)
        {
            ErrorMessage = errorMessage;
            ErrorCode = errorCode;
        }
        public CustomIgnoreSandboxException(string errorMessage, int errorCode, Exception exception)
        {
            ErrorMessage = errorMessage;
            ErrorCode = errorCode;
            Exception = exception;
        }
        /// <summary>
        /// Needs a non-null Error; ApiExceptionManager builds this from a 401 body.
        /// </summary>
        public CustomIgnoreSandboxException(UnauthorizedErrorResponse unauthorizedErrorResponse)
        {
            ErrorMessage = unauthorizedErrorResponse.Error.ErrorMessage;
            ErrorCode = unauthorizedErrorResponse.Error.ErrorCode;
            if (unauthorizedErrorResponse.Error.Excepcion != null)
                Exception = unauthorizedErrorResponse.Error.Excepcion;
        }
        public string ErrorMessage { get; private set; }
        public int ErrorCode { get; private set; }
        public Exception Exception { get; private set; }
    }
}
