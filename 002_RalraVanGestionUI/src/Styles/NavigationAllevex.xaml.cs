using Xamarin.Forms;
namespace RalraVan.Gestion.UI.Styles
{
    public partial class NavigationAllevex : ResourceDictionary
    {
        public NavigationAllevex()
        {
            // Loads the XAML, merging ColorsAllevex and setting white text on PrimaryColor.
            InitializeComponent();
        }
    }
}
