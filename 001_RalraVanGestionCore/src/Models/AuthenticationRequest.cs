/*
 * Login payload: company code, username and password, all as strings.
 */
namespace RalraVan.Gestion.Core.Models
{
    public class AuthenticationRequest
    {
        public string CompanyCode { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
    }
}
