using RalraVan.Gestion.Core.Models.Support;

namespace RalraVan.Gestion.Core.Models
{
    /// <summary>
    /// Novelty of the ticket type ("TICKETS"), built only from an existing novelty.
    /// </summary>
    public class SupportTicket : SupportNovelty
    {
        public SupportTicket(SupportNovelty novelty) : base(novelty)
        { }
    }
}
