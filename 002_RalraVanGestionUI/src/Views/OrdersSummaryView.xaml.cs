/*
 * Shows the orders summary as a tab, not wrapped in a navigation page, and routes the back button
 * to the view model.
 */
using MvvmCross.Forms.Presenters.Attributes;
using RalraVan.Gestion.Core.ViewModels;

namespace RalraVan.Gestion.UI.Views
{
    [MvxTabbedPagePresentation(TabbedPosition.Tab, WrapInNavigationPage = false)]
    public partial class OrdersSummaryView : BaseContentPage<OrdersSummaryViewModel>
    {
        public OrdersSummaryView()
        {
            InitializeComponent();
        }

        protected override bool OnBackButtonPressed()
        {
            base.OnBackButtonPressed();
            ViewModel.GoBackCommand.Execute(null);
            // Returning true marks the press as handled, so navigation is left to GoBackCommand.
            return true;
        }
    }
}
