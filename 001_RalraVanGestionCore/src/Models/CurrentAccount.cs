using System;
using PropertyChanged;

namespace RalraVan.Gestion.Core.Models
{
    /// <summary>
    /// One movement of the account statement. BranchOfficeId, VoucherTypeId, Letter,
    /// TransmitterCenter and VoucherNumber identify its voucher. Fody weaves in
    /// INotifyPropertyChanged, so the rows shown follow the Balance the screens recompute.
    /// </summary>
    [AddINotifyPropertyChangedInterface]
    public class CurrentAccount : BaseEntityModel
    {
        public int BranchOfficeId { get; set; }
        /// <summary>
        /// "SALDOINICIAL" marks the opening balance rows.
        /// </summary>
        public string VoucherTypeId { get; set; }
        public string ShortDescriptioneType { get; set; }
        public string Letter { get; set; }
        public int TransmitterCenter { get; set; }
        public long VoucherNumber { get; set; }
        public DateTime Date { get; set; }
        public DateTime ExpirationDate { get; set; }
        public decimal Debit { get; set; }
        public decimal Assets { get; set; }
        /// <summary>
        /// Running balance, recomputed by the screens.
        /// </summary>
        public decimal Balance { get; set; }
        public decimal FeeAmount { get; set; }
        public decimal BalanceFee { get; set; }
        public bool RecordBook { get; set; }

        public bool HasDebit => Debit != 0;

        public bool HasAssets => Assets != 0;
    }
}
