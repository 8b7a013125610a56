using System;

namespace RalraVan.Gestion.Core.Exceptions
{
    /// <summary>
    /// Exception used when the device does not have internet.
    /// </summary>
    public class NoInternetException : Exception
    {
        public NoInternetException()
        {
        }

        public NoInternetException(string message) : base(message)
        {
        }

        /// <summary>
        /// Keeps the original network failure as InnerException so its stack trace survives.
        /// </summary>
        public NoInternetException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
