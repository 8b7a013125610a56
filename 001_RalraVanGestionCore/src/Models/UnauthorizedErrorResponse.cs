/*
 * Wraps an unauthorized-error payload under a single Error property.
 */
namespace RalraVan.Gestion.Core.Models
{
    public class UnauthorizedErrorResponse
    {
        public UnauthorizedResponse Error { get; set; }
    }
}
