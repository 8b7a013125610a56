using System;
using System.Collections.Generic;

namespace RalraVan.Gestion.Core.Models.Turnos
{
    /// <summary>
    /// Free start times of a day; an end time is a start plus steps of Lapso up to TiempoMaximo.
    /// </summary>
    public class InfoCalendario
    {
        public List<DateTime> HorariosDisponibles { get; set; }
        public List<TipoServicio> TipoServicios { get; set; }
        public TimeSpan TiempoMaximo { get; set; }
        public TimeSpan Lapso { get; set; }
    }
}
