using RalraVan.Gestion.Core.ViewModels;

namespace RalraVan.Gestion.Core.NavigationArgs
{
    /// <summary>
    /// Same flags and item as the products args.
    /// </summary>
    public class OrdersSummaryViewModelArgs
    {
        public OrdersListItemViewModel OrdersListItemViewModel { get; set; }

        public bool IsEdit { get; set; }

        public bool IsNew { get; set; }
    }
}
