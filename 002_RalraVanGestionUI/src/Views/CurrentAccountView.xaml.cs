/*
 * A Xamarin.Forms page for CurrentAccountViewModel that MvvmCross shows inside a navigation page,
 * with its XAML compiled at build time.
 */
using RalraVan.Gestion.Core.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MvvmCross.Forms.Presenters.Attributes;

namespace RalraVan.Gestion.UI.Views
{
    [MvxContentPagePresentation(WrapInNavigationPage = true)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CurrentAccountView : BaseContentPage<CurrentAccountViewModel>
    {
        public CurrentAccountView()
        {
            // Loads the compiled XAML, so controls it declares stay null until this runs.
            InitializeComponent();
        }
    }
}
