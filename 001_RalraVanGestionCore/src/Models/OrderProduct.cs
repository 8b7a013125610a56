namespace RalraVan.Gestion.Core.Models
{
    /// <summary>
    /// One line of an order; Order is the line's position.
    /// </summary>
    public class OrderProduct
    {
        public string ProductId { get; set; }
        public decimal Amount { get; set; }
        public decimal Price { get; set; }
        public int Order { get; set; }
        public int PriceListId { get; set; }
        public decimal BonusAmount { get; set; }
        public string BonusNote { get; set; }
        public decimal ChangeAmount { get; set; }
        public decimal Discount { get; set; }
        public string ExchangeNote { get; set; }
    }
}
