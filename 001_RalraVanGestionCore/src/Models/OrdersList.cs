using System;
using System.Collections.Generic;
using SQLiteNetExtensions.Attributes;

namespace RalraVan.Gestion.Core.Models
{
    /// <summary>
    /// Local order list: its orders are child rows deleted with it, and the trolley products are
    /// a text blob snapshot, since the Product table is replaced on every sync.
    /// </summary>
    public class OrdersList : BaseEntityModel
    {
        /// <summary>
        /// True once sent.
        /// </summary>
        public bool Status { get; set; }
        public string OrdersRemarks { get; set; }
        public float TotalAmount { get; set; }
        public int AmountOfOrders { get; set; }
        public DateTime OrderDate { get; set; }

        [OneToMany(CascadeOperations = CascadeOperation.All)]
        public List<Order> OrderList { get; set; }

        [TextBlob(nameof(CurrentShoppingTrolleyBlobbed))]
        public List<Product> CurrentShoppingTrolley { get; set; }

        public string CurrentShoppingTrolleyBlobbed { get; set; }
    }
}
