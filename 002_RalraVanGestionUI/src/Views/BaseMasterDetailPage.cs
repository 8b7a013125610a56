/*
 * Base for MvvmCross master-detail pages, setting the iOS safe-area layout and hiding the
 * navigation bar on construction.
 */
using MvvmCross.Forms.Views;
using MvvmCross.ViewModels;
using Xamarin.Forms;
using static Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page;
using PlatformConfig = Xamarin.Forms.PlatformConfiguration;

namespace RalraVan.Gestion.UI.Views
{
    public class BaseMasterDetailPage<TViewModel> : MvxMasterDetailPage<TViewModel> where TViewModel : class, IMvxViewModel
    {
        public BaseMasterDetailPage()
        {
            On<PlatformConfig.iOS>().SetUseSafeArea(true);
            // Hides the bar that a wrapping NavigationPage would otherwise show above this page.
            NavigationPage.SetHasNavigationBar(this, false);
        }
    }
}
