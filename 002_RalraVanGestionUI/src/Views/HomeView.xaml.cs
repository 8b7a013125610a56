/*
 * Home page shown in the detail area of a master-detail layout and wrapped in a navigation page,
 * bound to HomeViewModel through BaseContentPage.
 */
using RalraVan.Gestion.Core.ViewModels;
using MvvmCross.Forms.Presenters.Attributes;
using Xamarin.Forms.Xaml;
using MasterDetailPosition = MvvmCross.Forms.Presenters.Attributes.MasterDetailPosition;

namespace RalraVan.Gestion.UI.Views
{
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Detail,WrapInNavigationPage = true)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomeView : BaseContentPage<HomeViewModel>
    {
        public HomeView()
        {
            // Builds the XAML-declared layout; named elements are unset until this runs.
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }
    }
}
