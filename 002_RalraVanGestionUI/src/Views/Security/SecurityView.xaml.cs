/*
 * Declares the security page, compiled from XAML, bound to SecurityViewModel and shown by
 * MvvmCross inside a navigation page.
 */
using RalraVan.Gestion.Core.ViewModels.Security;
using MvvmCross.Forms.Presenters.Attributes;
using Xamarin.Forms.Xaml;

namespace RalraVan.Gestion.UI.Views.Security
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxContentPagePresentation(WrapInNavigationPage = true)]
    public partial class SecurityView : BaseContentPage<SecurityViewModel>
    {
        public SecurityView()
        {
            // Builds the page's controls from its compiled XAML markup.
            InitializeComponent();
        }
    }
}
