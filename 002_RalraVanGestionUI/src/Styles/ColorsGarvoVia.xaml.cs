using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalraVan.Gestion.UI.Styles
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ColorsGarvoVia : ResourceDictionary
	{
		public ColorsGarvoVia()
		{
			// Loads the ColorsGarvoVia.xaml keys; this palette defines no GrayTextColor.
			InitializeComponent();
		}
	}
}
