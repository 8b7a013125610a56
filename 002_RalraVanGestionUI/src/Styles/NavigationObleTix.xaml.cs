/*
 * Builds a resource dictionary whose entries come from its paired XAML.
 */
using Xamarin.Forms;
namespace RalraVan.Gestion.UI.Styles
{
    public partial class NavigationObleTix : ResourceDictionary
    {
        public NavigationObleTix()
        {
            InitializeComponent();
        }
    }
}
