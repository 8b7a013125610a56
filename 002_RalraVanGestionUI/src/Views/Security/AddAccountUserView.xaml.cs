/*
 * Xamarin.Forms page for AddAccountUserViewModel, with XAML compiled at build time, which
 * MvvmCross shows inside a navigation page.
 */
using MvvmCross.Forms.Presenters.Attributes;
using RalraVan.Gestion.Core.ViewModels.Security;
using Xamarin.Forms.Xaml;

namespace RalraVan.Gestion.UI.Views.Security
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxContentPagePresentation(WrapInNavigationPage = true)]
    public partial class AddAccountUserView : BaseContentPage<AddAccountUserViewModel>
    {
        public AddAccountUserView()
        {
            // Builds the controls declared in the page's XAML.
            InitializeComponent();
        }
    }
}
