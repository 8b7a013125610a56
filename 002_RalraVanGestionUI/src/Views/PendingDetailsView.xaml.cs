/*
 * Page for PendingDetailsViewModel, which MvvmCross shows wrapped in a navigation page, with its
 * XAML compiled at build time.
 */
using MvvmCross.Forms.Presenters.Attributes;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using RalraVan.Gestion.Core.ViewModels;

namespace RalraVan.Gestion.UI.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxContentPagePresentation(WrapInNavigationPage = true)]
	public partial class PendingDetailsView : BaseContentPage<PendingDetailsViewModel>
    {
        public PendingDetailsView()
        {
            // Builds the controls declared in the XAML; they don't exist before this call.
            InitializeComponent();
        }
    }
}
