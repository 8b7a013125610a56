/*
 * A service type as an id with its display name.
 */
namespace RalraVan.Gestion.Core.Models.Turnos
{
    public class TipoServicio
    {
        public int TipoServicioId { get; set; }
        public string NombreTipoServicio { get; set; }
    }
}
