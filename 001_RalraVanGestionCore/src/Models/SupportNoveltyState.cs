namespace RalraVan.Gestion.Core.Models
{
    /// <summary>
    /// NoveltyStateId 0 is the screens' "All" entry; IdTipoNovedad is the novelty type
    /// (SupportNovelty.NoveltyTypeId).
    /// </summary>
    public class SupportNoveltyState : BaseEntityModel
    {
        public int NoveltyStateId { get; set; }
        public string NoveltyStateName { get; set; }
        public string IdTipoNovedad { get; set; }
    }
}
