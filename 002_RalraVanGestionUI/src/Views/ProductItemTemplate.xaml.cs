using System;
using Xamarin.Forms;

namespace RalraVan.Gestion.UI.Views
{
    /// <summary>
    /// The product row of OrdersProductsView. The page keeps one as the factory of the
    /// rows; the image tap goes to the page's ProductDetails_Tapped.
    /// </summary>
    public partial class ProductItemTemplate : Grid
    {
        internal OrdersProductsView root;

        public ProductItemTemplate()
        {
            InitializeComponent();
        }

        internal object LoadDataTemplate() => new ProductItemTemplate { root = root };

        void ProductDetails_Tapped(object sender, EventArgs e) => root.ProductDetails_Tapped(sender, e);
    }
}
