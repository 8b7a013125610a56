/*
 * Xamarin.Forms page bound to OrdersListViewModel, which MvvmCross presents inside a navigation
 * page; its layout comes from the paired XAML.
 */
using Acr.UserDialogs;
using MvvmCross.Forms.Presenters.Attributes;
using RalraVan.Gestion.Core.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalraVan.Gestion.UI.Views
{
    [MvxContentPagePresentation(WrapInNavigationPage = true)]
    public partial class OrdersListView : BaseContentPage<OrdersListViewModel>
    {
        public OrdersListView()
        {
            // Builds the controls declared in XAML; without it the page is empty.
            InitializeComponent();
        }
    }
}
