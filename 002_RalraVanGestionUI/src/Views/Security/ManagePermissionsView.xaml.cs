using RalraVan.Gestion.Core.ViewModels.Security;
using MvvmCross.Forms.Presenters.Attributes;
using Xamarin.Forms.Xaml;

namespace RalraVan.Gestion.UI.Views.Security
{
    /// <summary>
    /// Vista para gestionar los permisos para un grupo de usuario
    /// </summary>
    [MvxContentPagePresentation(WrapInNavigationPage = true)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ManagePermissionsView : BaseContentPage<ManagePermissionsViewModel>
    {
        /// <summary>
        /// Constructor de la clase <see cref="ManagePermissionsView"/>
        /// </summary>
        public ManagePermissionsView()
        {
            // Builds the page from its XAML, including the list whose selection changes are
            // forwarded to UpdateCheckCommand, so it must run first.
            InitializeComponent();
        }
    }
}
