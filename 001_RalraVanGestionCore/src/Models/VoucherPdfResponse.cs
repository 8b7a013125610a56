/*
 * Holds a download URL for a voucher PDF and its file name.
 */
namespace RalraVan.Gestion.Core.Models
{
    public class VoucherPdfResponse
    {
        public string URLDownLoad { get; set; }
        public string FileName { get; set; }
    }
}
