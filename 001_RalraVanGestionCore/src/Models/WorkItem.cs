/*
 * Its ItemName is what the products filter picker shows for each work item.
 */
namespace RalraVan.Gestion.Core.Models
{
    public class WorkItem : BaseEntityModel
    {
        public int ItemId { get; set; }
        public string ItemName { get; set; }
    }
}
