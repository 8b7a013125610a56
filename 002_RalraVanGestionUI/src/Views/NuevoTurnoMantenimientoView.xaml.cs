/*
 * Code-behind for a MvvmCross Forms page bound to NuevoTurnoMantenimientoViewModel, which the
 * presenter wraps in a navigation page.
 */
using RalraVan.Gestion.Core.ViewModels.Turnos;
using MvvmCross.Forms.Presenters.Attributes;

namespace RalraVan.Gestion.UI.Views
{
    [MvxContentPagePresentation(WrapInNavigationPage = true)]
    public partial class NuevoTurnoMantenimientoView : BaseContentPage<NuevoTurnoMantenimientoViewModel>
    {
        public NuevoTurnoMantenimientoView()
        {
            // Builds the controls declared in the XAML, so it must run before any of them are
            // used.
            InitializeComponent();
        }
    }
}
