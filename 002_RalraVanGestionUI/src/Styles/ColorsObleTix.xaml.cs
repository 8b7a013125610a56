using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Color = Xamarin.Forms.Color;

namespace RalraVan.Gestion.UI.Styles
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ColorsObleTix : ResourceDictionary
	{
		public ColorsObleTix()
		{
			// Loads the ColorsObleTix.xaml keys, whose entries match Colors.xaml value for value.
			InitializeComponent();
		}
	}
}
