/*
 * Backs a compiled-XAML resource dictionary; its constructor fills it by running
 * InitializeComponent.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalraVan.Gestion.UI.Styles
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Converters : ResourceDictionary
	{
		public Converters()
		{
			InitializeComponent();
		}
	}
}
