/*
 * MvvmCross shows this page for NuevoTurnoViewModel inside a navigation page; its code only loads
 * its XAML.
 */
using MvvmCross.Forms.Presenters.Attributes;
using RalraVan.Gestion.Core.ViewModels.Turnos;

namespace RalraVan.Gestion.UI.Views
{
    [MvxContentPagePresentation(WrapInNavigationPage = true)]
    public partial class NuevoTurnoView : BaseContentPage<NuevoTurnoViewModel>
    {
        public NuevoTurnoView()
        {
            InitializeComponent();
        }
    }
}
