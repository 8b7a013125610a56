namespace RalraVan.Gestion.UI.Converters
{
    /// <summary>
    /// Colour of a user's active status: green when active, red when not, as for an order's status.
    /// </summary>
    public class ActiveStatusToColorConverter : BoolToOrderListStatusColorConverter
    {
    }
}
