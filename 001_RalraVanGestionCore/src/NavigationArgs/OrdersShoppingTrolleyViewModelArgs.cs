/*
 * Navigation payload holding only the edit and new flags, with no order item.
 */
namespace RalraVan.Gestion.Core.NavigationArgs
{
    public class OrdersShoppingTrolleyViewModelArgs
    {
        public bool IsEdit { get; set; }

        public bool IsNew { get; set; }
    }
}
