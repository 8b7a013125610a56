/*
 * Pairs a numeric company code with its display name.
 */
namespace RalraVan.Gestion.Core.Models
{
    public class EnabledCompany
    {
        public int CompanyCode { get; set; }
        public string CompanyName { get; set; }
    }
}
