/*
 * Base for MvvmCross tabbed pages, giving every derived page the same tab bar placement, tab
 * colours and iOS safe-area layout from its constructor.
 */
using MvvmCross.Forms.Views;
using MvvmCross.ViewModels;
using Xamarin.Forms;
using static Xamarin.Forms.PlatformConfiguration.AndroidSpecific.TabbedPage;
using static Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page;
using PlatformConfig = Xamarin.Forms.PlatformConfiguration;

namespace RalraVan.Gestion.UI.Views
{
    public class BaseTabbedPage<TViewModel> : MvxTabbedPage<TViewModel> where TViewModel : class, IMvxViewModel
    {
        public BaseTabbedPage()
        {
            // Moves the Android tabs to a bottom bar; this setting has no effect on other
            // platforms.
            On<PlatformConfig.Android>().SetToolbarPlacement(PlatformConfig.AndroidSpecific.ToolbarPlacement.Bottom);
            UnselectedTabColor = Color.LightGray;
            SelectedTabColor = Color.White;
            On<PlatformConfig.iOS>().SetUseSafeArea(true);
        }
    }
}
