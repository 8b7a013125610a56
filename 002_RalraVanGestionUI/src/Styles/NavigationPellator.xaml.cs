using Xamarin.Forms;
namespace RalraVan.Gestion.UI.Styles
{
    public partial class NavigationPellator : ResourceDictionary
    {
        public NavigationPellator()
        {
            // Loads the XAML, merging ColorsPellator so PrimaryColor resolves for the bar.
            InitializeComponent();
        }
    }
}
