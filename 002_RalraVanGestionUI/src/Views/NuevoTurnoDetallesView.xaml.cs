/*
 * Page shown inside a navigation page that sends the hardware back button to its view model's back
 * command.
 */
using MvvmCross.Forms.Presenters.Attributes;
using RalraVan.Gestion.Core.ViewModels.Turnos;

namespace RalraVan.Gestion.UI.Views
{
    [MvxContentPagePresentation(WrapInNavigationPage=true)]
    public partial class NuevoTurnoDetallesView : BaseContentPage<NuevoTurnoDetallesViewModel>
    {
        public NuevoTurnoDetallesView()
        {
            InitializeComponent();
        }

        protected override bool OnBackButtonPressed()
        {
            base.OnBackButtonPressed();
            ViewModel.GoBackCommand.Execute(null);
            // Returning true marks the press as handled, so Forms skips its default pop and the
            // command does the navigation.
            return true;
        }
    }
}
