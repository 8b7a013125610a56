/*
 * A page bound to MisTurnosViewModel, which the MvvmCross presenter shows wrapped in a navigation
 * page.
 */
using RalraVan.Gestion.Core.ViewModels.Turnos;
using MvvmCross.Forms.Presenters.Attributes;

namespace RalraVan.Gestion.UI.Views
{
    [MvxContentPagePresentation(WrapInNavigationPage = true)]
    public partial class MisTurnosView : BaseContentPage<MisTurnosViewModel>
    {
        public MisTurnosView()
        {
            // Builds the page's XAML-declared controls; they can't be used before this call.
            InitializeComponent();
        }
    }
}
