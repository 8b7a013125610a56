using Xamarin.Forms;
namespace RalraVan.Gestion.UI.Styles
{
    public partial class NavigationPritaNor : ResourceDictionary
    {
        public NavigationPritaNor()
        {
            // Loads the XAML; this theme pairs ColorsPritaNor's PrimaryColor with black bar text.
            InitializeComponent();
        }
    }
}
