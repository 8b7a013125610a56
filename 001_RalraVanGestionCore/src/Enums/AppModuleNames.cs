/*
 * Lists the app's modules. Each member carries a LocalizedName attribute naming a key in the
 * Strings resource type, so its display text can be looked up per language instead of showing the
 * enum identifier.
 */
using RalraVan.Gestion.Core.Attributes;
using RalraVan.Gestion.Core.Resources;

namespace RalraVan.Gestion.Core.Enums
{
    /// <summary>
    /// No explicit values are given, so members number from 0 in declaration order; inserting or
    /// reordering members changes their numeric values.
    /// </summary>
    public enum AppModuleNames
    {
        [LocalizedName(nameof(Strings.NewTicket), typeof(Strings))]
        NewTicket,
        [LocalizedName(nameof(Strings.MyTickets), typeof(Strings))]
        MyTickets,
        [LocalizedName(nameof(Strings.NewOrder), typeof(Strings))]
        NewOrder,
        [LocalizedName(nameof(Strings.MyOrders), typeof(Strings))]
        MyOrders,
        [LocalizedName(nameof(Strings.CurrentAccount), typeof(Strings))]
        CurrentAccount,
        [LocalizedName(nameof(Strings.PendingVouchers), typeof(Strings))]
        PendingVouchers,
        [LocalizedName(nameof(Strings.Products), typeof(Strings))]
        Products,
        [LocalizedName(nameof(Strings.Config), typeof(Strings))]
        Config,
        [LocalizedName(nameof(Strings.MyPendings), typeof(Strings))]
        MyPendings,
        [LocalizedName(nameof(Strings.Security), typeof(Strings))]
        Security,
    }
}
