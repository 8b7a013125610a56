namespace RalraVan.Gestion.Core.Models
{
    /// <summary>
    /// Login answer: the session token and the client logged in.
    /// </summary>
    public class UserAuthenticationResponse
    {
        public string Token { get; set; }
        public UserAuthenticationData Data { get; set; }
    }

    public class UserAuthenticationData
    {
        /// <summary>
        /// Numeric text; it becomes the orders' CustomerCode.
        /// </summary>
        public string ClientCode { get; set; }
        public string ClientName { get; set; }
    }
}
