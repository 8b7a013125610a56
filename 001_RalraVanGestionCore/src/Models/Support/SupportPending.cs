/*
 * A SupportNovelty copy that exposes the constant NoveltyType; NoveltyTypeId is kept as copied.
 */
namespace RalraVan.Gestion.Core.Models.Support
{
    public class SupportPending : SupportNovelty
    {
        public const string NoveltyType = "PENDIENTE";
        public SupportPending(SupportNovelty novelty) : base(novelty)
        { }
    }
}
