/*
 * Navigation payload with the selected order list item and edit/new flags, the same data as the
 * products args.
 */
using RalraVan.Gestion.Core.ViewModels;

namespace RalraVan.Gestion.Core.NavigationArgs
{
    public class OrdersRootViewModelArgs
    {
        public bool IsEdit { get; set; }

        public bool IsNew { get; set; }

        public OrdersListItemViewModel SelectedOrdersListItemViewModel { get; set; }   
    }
}
