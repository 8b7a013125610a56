using System.Collections.Generic;

namespace RalraVan.Gestion.Core.Models
{
    /// <summary>
    /// Error body of the API; a body without the lists reads as empty lists.
    /// </summary>
    public class Response
    {
        public List<string> ErrorCodes { get; set; } = new List<string>();
        public List<string> ErrorMessages { get; set; } = new List<string>();
    }

    public class Response<T> : Response
    {
        public T Data { get; set; }
    }
}
