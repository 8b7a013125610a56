namespace RalraVan.Gestion.UI.Converters
{
    /// <summary>
    /// Text of a user's active status, from the Strings keys Active and Inactive.
    /// </summary>
    public class ActiveStatusToTextConverter : BoolToOrderListStatusTextConverter
    {
        public ActiveStatusToTextConverter() : base("Active", "Inactive")
        {
        }
    }
}
