namespace RalraVan.Gestion.Core.Models
{
    /// <summary>
    /// NoveltyCategoryId 0 is the screens' "All" entry.
    /// </summary>
    public class SupportNoveltyCategory : BaseEntityModel
    {
        public int NoveltyCategoryId { get; set; }
        public string NoveltyCategoryName { get; set; }
    }
}
