/*
 * Code-behind for the account user details page, bound to AccountUserDetailsViewModel, which
 * MvvmCross shows wrapped in a navigation page with XAML compiled at build time.
 */
using MvvmCross.Forms.Presenters.Attributes;

using Xamarin.Forms.Xaml;

using RalraVan.Gestion.Core.ViewModels.Security;


namespace RalraVan.Gestion.UI.Views.Security
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxContentPagePresentation(WrapInNavigationPage = true)]
    public partial class AccountUserDetailsView : BaseContentPage<AccountUserDetailsViewModel>
    {

        public AccountUserDetailsView()
        {
            // Builds the page from its XAML; anything that touches named elements must come after
            // this call.
            InitializeComponent();
        }

    }
}
