/*
 * Routing effect that resolves to the platform effect registered as "Torrito.LabelSizeFontToFit".
 */
using Xamarin.Forms;

namespace Torrito.Mobile.Afvalapp.Effects
{
    public class LabelSizeFontToFit : RoutingEffect
    {
        public LabelSizeFontToFit() : base("Torrito.LabelSizeFontToFit")
        {
        }
    }
}
