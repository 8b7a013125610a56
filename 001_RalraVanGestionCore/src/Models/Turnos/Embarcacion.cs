using Newtonsoft.Json;
using RalraVan.Gestion.Core.Enums;
using Xamarin.Forms;

namespace RalraVan.Gestion.Core.Models.Turnos
{
    public class Embarcacion
    {
        public string EmbarcacionId { get; set; }
        public string Nombre { get; set; }
        public TipoDeudaEnum TipoDeuda { get; set; }

        /// <summary>
        /// The debt level as a traffic light; none for an unset level.
        /// </summary>
        [JsonIgnore]
        public Brush TipoDeudaColor => TipoDeuda switch
        {
            TipoDeudaEnum.Verde => Brush.Green,
            TipoDeudaEnum.Amarillo => Brush.Yellow,
            TipoDeudaEnum.Rojo => Brush.Red,
            _ => null
        };
    }
}
