using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using SQLiteNetExtensions.Attributes;

namespace RalraVan.Gestion.Core.Models
{
    /// <summary>
    /// Order as posted to the server; stored as a child of its OrdersList, with its lines kept as
    /// a text blob (there is no OrderProduct table).
    /// </summary>
    public class Order : BaseEntityModel
    {
        [ForeignKey(typeof(OrdersList))]
        public int OrdersListId { get; set; }
        public Guid OrdersUniqueId { get; set; }
        public long CustomerCode { get; set; }
        /// <summary>
        /// Text in "yyyy-MM-dd HH:mm:ss".
        /// </summary>
        public string OrderDate { get; set; }
        public string Remark { get; set; }
        public string RemoteVersionNumber { get; set; }
        public string WebSubmissionDate { get; set; }

        [TextBlob(nameof(OrderProductsBlobbed))]
        public List<OrderProduct> OrderProducts { get; set; }

        [JsonIgnore]
        public string OrderProductsBlobbed { get; set; }
    }
}
