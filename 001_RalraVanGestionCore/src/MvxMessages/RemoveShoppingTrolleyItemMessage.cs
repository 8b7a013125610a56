using MvvmCross.Plugin.Messenger;
using RalraVan.Gestion.Core.Models;

namespace RalraVan.Gestion.Core.MvxMessages
{
    /// <summary>
    /// Published when a trolley row removes its product.
    /// </summary>
    public class RemoveShoppingTrolleyItemMessage : MvxMessage
    {
        public RemoveShoppingTrolleyItemMessage(object sender, Product product) : base(sender)
        {
            Product = product;
        }

        public Product Product { get; }
    }
}
