/*
 * Root tabbed page whose first view model assignment runs ShowInitialViewModelsCommand with a null
 * parameter.
 */
using MvvmCross.Forms.Presenters.Attributes;
using RalraVan.Gestion.Core.ViewModels;
using Xamarin.Forms.Xaml;

namespace RalraVan.Gestion.UI.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxTabbedPagePresentation(TabbedPosition.Root)]
    public partial class OrdersRootView : BaseTabbedPage<OrdersRootViewModel>
    {
        /// <summary>
        /// Cleared after the first OnViewModelSet, so later view model assignments on this instance
        /// don't run the command again.
        /// </summary>
        bool firstTime = true;

        public OrdersRootView()
        {
            InitializeComponent();
        }

        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();

            if (firstTime) {
                ViewModel.ShowInitialViewModelsCommand.Execute (null);
                firstTime = false;
            }
        }
    }
}
