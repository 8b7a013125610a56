/*
 * Maps each item to one of four template properties set by the page; a calendar type with no case
 * of its own returns Error.
 */
using RalraVan.Gestion.Core.Models.Turnos;
using Xamarin.Forms;

namespace RalraVan.Gestion.UI.DataTemplateSelectors
{
    /// <summary>
    /// Picks the template of an appointment of MisTurnosView by its calendar type.
    /// </summary>
    public class MisTurnosDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate TurnoBotado { get; set; }
        public DataTemplate TurnoMantenimiento { get; set; }
        public DataTemplate TurnoGenerico { get; set; }
        public DataTemplate Error { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // An item that is not a Turno makes the switch value null, which matches no case and
            // falls to Error.
            switch ((item as Turno)?.TipoCalendario)
            {
                case TipoCalendarioEnum.BOTADO:
                    return TurnoBotado;
                case TipoCalendarioEnum.MANTENIMIENTO:
                    return TurnoMantenimiento;
                case TipoCalendarioEnum.RESTAURANTE:
                // RESTAURANTE and COMERCIAL share the generic template.
                case TipoCalendarioEnum.COMERCIAL:
                    return TurnoGenerico;
                default:
                    return Error;
            }
        }
    }
}
