using Xamarin.Forms;
namespace RalraVan.Gestion.UI.Styles
{
    public partial class NavigationBelsaLin : ResourceDictionary
    {
        public NavigationBelsaLin()
        {
            // Loads the XAML; PrimaryColor must exist in ColorsBelsaLin or loading fails.
            InitializeComponent();
        }
    }
}
