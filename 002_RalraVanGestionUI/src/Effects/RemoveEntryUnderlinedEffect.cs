using Xamarin.Forms;

namespace RalraVan.Gestion.UI.Effects
{
    /// <summary>
    /// Removes the underline a platform draws below a text or date field; the platform half is
    /// exported by the phone project as "RalraVan.RemoveEntryUnderlinedEffect".
    /// </summary>
    public class RemoveEntryUnderlinedEffect : RoutingEffect
    {
        public RemoveEntryUnderlinedEffect() : base("RalraVan.RemoveEntryUnderlinedEffect")
        {
        }
    }
}
