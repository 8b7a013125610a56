/*
 * Navigation payload holding an order list item plus flags saying whether it is being edited or
 * newly created.
 */
using RalraVan.Gestion.Core.ViewModels;

namespace RalraVan.Gestion.Core.NavigationArgs
{
    public class OrdersProductsViewModelArgs
    {
        public OrdersListItemViewModel OrdersListItemViewModel { get; set; }

        public bool IsEdit { get; set; }

        public bool IsNew { get; set; }
    }
}
