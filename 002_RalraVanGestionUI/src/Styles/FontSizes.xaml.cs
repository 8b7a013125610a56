/*
 * Resource dictionary whose entries come from compiled XAML, loaded when InitializeComponent runs.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalraVan.Gestion.UI.Styles
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class FontSizes : ResourceDictionary
	{
		public FontSizes()
		{
			InitializeComponent();
		}
	}
}
