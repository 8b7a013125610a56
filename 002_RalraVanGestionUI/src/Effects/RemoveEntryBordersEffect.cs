using Xamarin.Forms;

namespace RalraVan.Gestion.UI.Effects
{
    /// <summary>
    /// Removes the border a platform draws around a text or date field; the platform half is
    /// exported by the phone project as "RalraVan.RemoveEntryBordersEffect".
    /// </summary>
    public class RemoveEntryBordersEffect : RoutingEffect
    {
        public RemoveEntryBordersEffect() : base("RalraVan.RemoveEntryBordersEffect")
        {
        }
    }
}
