/*
 * Plain data model with AccountId, UserId, Nombre, Email, Celular and ActiveStatus, on top of
 * BaseEntityModel.
 */
namespace RalraVan.Gestion.Core.Models.Security
{
    public class AccountUser : BaseEntityModel
    {
        public int AccountId { get; set; }
        public int UserId { get; set; }
        public string Nombre { get; set; }
        public string Email { get; set; }
        public string Celular { get; set; }
        public bool ActiveStatus { get; set; }
    }
}
