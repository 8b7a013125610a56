using System;

namespace RalraVan.Gestion.Core.Models
{
    /// <summary>
    /// Body of a 401 answer.
    /// </summary>
    public class UnauthorizedResponse
    {
        public string ErrorMessage { get; set; }
        public int ErrorCode { get; set; }
        public Exception Excepcion { get; set; }
    }
}
