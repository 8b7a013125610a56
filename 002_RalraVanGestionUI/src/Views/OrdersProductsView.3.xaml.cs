using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MvvmCross.Forms.Presenters.Attributes;
using RalraVan.Gestion.Core.ViewModels;
using RalraVan.Gestion.UI.Helpers;

namespace RalraVan.Gestion.UI.Views
{
	[MvxTabbedPagePresentation(
		TabbedPosition.Tab,
		WrapInNavigationPage = false)]

	public partial class OrdersProductsView : BaseContentPage<OrdersProductsViewModel>
	{
		public OrdersProductsView()
		{
			// Builds the XAML layout and hooks the image tap to ProductDetails_Tapped, which this
			// class must define.
			InitializeComponent();
		}
	}
}
