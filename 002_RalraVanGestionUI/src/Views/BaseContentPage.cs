/*
 * Base for MvvmCross content pages bound to a view model type, applying a shared iOS layout
 * setting on construction.
 */
using MvvmCross.Forms.Views;
using MvvmCross.ViewModels;
using static Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page;
using PlatformConfig = Xamarin.Forms.PlatformConfiguration;

namespace RalraVan.Gestion.UI.Views
{
    public class BaseContentPage<TViewModel> : MvxContentPage<TViewModel> where TViewModel : class, IMvxViewModel
    {
        public BaseContentPage()
        {
            // Keeps page content clear of the iOS notch and home indicator; other platforms ignore
            // this setting.
            On<PlatformConfig.iOS>().SetUseSafeArea(true);
        }
    }
}
