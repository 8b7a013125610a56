namespace RalraVan.Gestion.Core.Models.Turnos
{
    public class Destino
    {
        public string DestinoId { get; set; }
        public string Nombre { get; set; }
        /// <summary>
        /// True when the user must describe the destination in Turno.DestinoOtro.
        /// </summary>
        public bool RequiereDetalle { get; set; }
    }
}
