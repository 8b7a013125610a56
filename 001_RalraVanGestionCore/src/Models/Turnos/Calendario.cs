/*
 * Calendar kinds are valued 2 to 5; turn kinds are valued 1 and 2.
 */
namespace RalraVan.Gestion.Core.Models.Turnos
{
    public enum TipoCalendarioEnum
    {
        MANTENIMIENTO = 2,
        BOTADO = 3,
        RESTAURANTE = 4,
        COMERCIAL = 5,
    }

    public enum TipoTurnoEnum
    {
        ReservaTemporal = 1,
        Turno = 2
    }
}
