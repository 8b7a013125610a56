using MvvmCross.Forms.Presenters.Attributes;
using RalraVan.Gestion.Core.Models;
using RalraVan.Gestion.Core.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalraVan.Gestion.UI.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxContentPagePresentation(WrapInNavigationPage = true)]
    public partial class ProductsView : BaseContentPage<ProductsViewModel>
    {
        private Product item;
        public ProductsView()
        {
            InitializeComponent();
        }

        void ProductDetails_Tapped(object sender, EventArgs e)
        {
            // The sender is the item template's root Grid, whose binding context is the tapped
            // Product.
            Grid grid = (Grid)sender;
            item = (Product)grid.BindingContext;
            productDetailCode.SetBinding(Label.TextProperty, "ProductId");
            productDetailPackaging.SetBinding(Label.TextProperty, "Packaging");
            productDetailName.SetBinding(Label.TextProperty, "ProductName");
            productDetailStock.SetBinding(Label.TextProperty, "Stock");
            productDetailPrice.SetBinding(Label.TextProperty, "SellPrice", BindingMode.TwoWay, new Converters.FloatToPriceConverter());
            productDetailChangeable.SetBinding(Label.IsVisibleProperty, new Binding("Changeable", source: item));
            productDetailBonifiable.SetBinding(Label.IsVisibleProperty, new Binding("IsBonifiable", source: item));

            // Each value label gets its own context because the overlay's other labels bind to
            // the page's indexer keys, like [Code]. Setting the context on the whole overlay would
            // break them. The two flag labels keep the page's context for their [IsChangeable] and
            // [IsBonifiable] texts; only their visibility binds to the product.
            productDetailCode.BindingContext = item;
            productDetailPackaging.BindingContext = item;
            productDetailName.BindingContext = item;
            productDetailStock.BindingContext = item;
            productDetailPrice.BindingContext = item;

            // The overlay spans the filter's row, so the filter is hidden until the overlay is
            // closed.
            filter.IsVisible = false;
            productDetail.IsVisible = true;
        }

        void CloseProductDetails_Tapped(object sender, EventArgs e)
        {
            productDetail.IsVisible = false;
            filter.IsVisible = true;
        }
    }
}
