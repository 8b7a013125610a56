using System.Collections.Generic;
using SQLiteNetExtensions.Attributes;

namespace RalraVan.Gestion.Core.Models
{
    /// <summary>
    /// The trolley being built, stored as a single row with its products as a text blob.
    /// </summary>
    public class ProductShopingItemsList : BaseEntityModel
    {
        [TextBlob(nameof(ProductsBlobbed))]
        public List<Product> Products { get; set; }

        public string ProductsBlobbed { get; set; }

        public string OrderRemarks { get; set; }
    }
}
