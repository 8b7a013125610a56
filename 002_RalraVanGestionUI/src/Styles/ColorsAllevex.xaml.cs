using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Color = Xamarin.Forms.Color;

namespace RalraVan.Gestion.UI.Styles
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ColorsAllevex : ResourceDictionary
	{
		public ColorsAllevex()
		{
			// Loads the ColorsAllevex.xaml keys, including GrayTextColor, which several palettes
			// omit.
			InitializeComponent();
		}
	}
}
