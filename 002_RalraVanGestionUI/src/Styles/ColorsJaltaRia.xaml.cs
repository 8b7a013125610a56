using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Color = Xamarin.Forms.Color;

namespace RalraVan.Gestion.UI.Styles
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ColorsJaltaRia : ResourceDictionary
	{
		public ColorsJaltaRia()
		{
			// Loads the ColorsJaltaRia.xaml keys; this palette has no GrayTextColor entry.
			InitializeComponent();
		}
	}
}
