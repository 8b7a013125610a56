namespace RalraVan.Gestion.Core.Models
{
    public class Product : BaseEntityModel
    {
        public string ProductId { get; set; }
        public string ProductName { get; set; }
        public string ShortName { get; set; }
        public float SellPrice { get; set; }
        public float Stock { get; set; }
        /// <summary>
        /// Quantity chosen in the trolley; not a catalogue field.
        /// </summary>
        public float Amount { get; set; }
        public bool Changeable { get; set; }
        public bool IsBonifiable { get; set; }
        public int Packaging { get; set; }
        /// <summary>
        /// Refers to WorkItem.ItemId, not to its Id.
        /// </summary>
        public int WorkItemId { get; set; }
        public int CompanyId { get; set; }
    }
}
