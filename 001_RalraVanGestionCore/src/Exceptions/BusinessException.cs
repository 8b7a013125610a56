/*
 * Exception with a business-level message, which ApiExceptionManager raises for 400, 403 and 412
 * responses.
 */
using System;

namespace RalraVan.Gestion.Core.Exceptions
{
    public class BusinessException : Exception
    {
        public BusinessException()
        {
        }

        public BusinessException(string message) : base(message)
        {
        }
    }
}
