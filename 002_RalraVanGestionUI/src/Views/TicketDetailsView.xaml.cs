/*
 * Defines the page for TicketDetailsViewModel, which MvvmCross presents inside a navigation page.
 */
using MvvmCross.Forms.Presenters.Attributes;
using RalraVan.Gestion.Core.ViewModels;

namespace RalraVan.Gestion.UI.Views
{
    [MvxContentPagePresentation(WrapInNavigationPage = true)]
    public partial class TicketDetailsView : BaseContentPage<TicketDetailsViewModel>
    {
        public TicketDetailsView()
        {
            // Builds the controls declared in the matching XAML.
            InitializeComponent();
        }
    }
}
