using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalraVan.Gestion.UI.Styles
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class NavigationGarvoVia : ResourceDictionary
	{
		public NavigationGarvoVia()
		{
			// Merges ColorsGarvoVia so PrimaryColor comes from that palette; bar text is white.
			InitializeComponent();
		}
	}
}
