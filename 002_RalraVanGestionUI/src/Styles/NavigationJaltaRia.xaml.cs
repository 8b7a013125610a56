using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalraVan.Gestion.UI.Styles
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class NavigationJaltaRia : ResourceDictionary
	{
		public NavigationJaltaRia()
		{
			// Merges ColorsJaltaRia so PrimaryColor comes from that palette; bar text is
			// white.
			InitializeComponent();
		}
	}
}
