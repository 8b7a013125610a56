/*
 * Tab page, not wrapped in a navigation page, whose hardware back button runs the view model's
 * GoBackCommand.
 */
using MvvmCross.Forms.Presenters.Attributes;
using RalraVan.Gestion.Core.ViewModels;

namespace RalraVan.Gestion.UI.Views
{
    [MvxTabbedPagePresentation(TabbedPosition.Tab, WrapInNavigationPage = false)]
    public partial class OrdersShoppingTrolleyView : BaseContentPage<OrdersShoppingTrolleyViewModel>
    {
        public OrdersShoppingTrolleyView()
        {
            InitializeComponent();
        }

        protected override bool OnBackButtonPressed()
        {
            base.OnBackButtonPressed();
            ViewModel.GoBackCommand.Execute(null);
            // True marks the press handled, so the platform does not also navigate back.
            return true;
        }
    }
}
