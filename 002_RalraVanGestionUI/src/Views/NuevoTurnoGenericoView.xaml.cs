/*
 * A page bound to NuevoTurnoGenericoViewModel, which MvvmCross shows wrapped in a navigation page.
 */
using MvvmCross.Forms.Presenters.Attributes;
using RalraVan.Gestion.Core.ViewModels.Turnos;

namespace RalraVan.Gestion.UI.Views
{
    [MvxContentPagePresentation(WrapInNavigationPage = true)]
    public partial class NuevoTurnoGenericoView : BaseContentPage<NuevoTurnoGenericoViewModel>
    {
        public NuevoTurnoGenericoView()
        {
            // Builds the controls declared in the page's XAML.
            InitializeComponent();
        }
    }
}
