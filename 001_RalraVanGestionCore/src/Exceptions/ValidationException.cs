/*
 * Despite its name this is a plain data class, not an Exception; ApiExceptionManager deserializes
 * 412 bodies into it.
 */
namespace RalraVan.Gestion.Core.Exceptions
{
    public class ValidationException
    {
        public int ErrorCode { get; set; }
        public string ErrorMessage { get; set; }
        public string TechnicalMessage { get; set; }
        public string[] Validaciones { get; set; }
    }
}
