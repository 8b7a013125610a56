/*
 * Xamarin.Forms page for AboutUsViewModel, which MvvmCross shows wrapped in a navigation page.
 */
using MvvmCross.Forms.Presenters.Attributes;
using RalraVan.Gestion.Core.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalraVan.Gestion.UI.Views
{
    [MvxContentPagePresentationAttribute(WrapInNavigationPage = true)]
    public partial class AboutUsView : BaseContentPage<AboutUsViewModel>
    {
        public AboutUsView()
        {
            // Loads the XAML-declared controls; it must run before they are accessed.
            InitializeComponent();
        }
    }
}
