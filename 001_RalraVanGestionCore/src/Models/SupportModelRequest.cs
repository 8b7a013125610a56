namespace RalraVan.Gestion.Core.Models
{
    /// <summary>
    /// New ticket as posted; the server answers with the same shape carrying Letter and NoveltyId.
    /// </summary>
    public class SupportModelRequest
    {
        public string Letter { get; set; }
        public string NoveltyId { get; set; }
        public string Description { get; set; }
        public int NoveltyCategoryId { get; set; }
        public string Remark { get; set; }
        public string Interlocutor { get; set; }
    }
}
