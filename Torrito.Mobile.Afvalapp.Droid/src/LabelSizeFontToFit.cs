/*
 * Exported as the effect "Torrito.LabelSizeFontToFit", it attaches a
 * ShrinkTextOnLayoutChangeListener to a label's native TextView when the effect is attached and
 * removes it on detach.
 */
using System;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Torrito.Mobile.Afvalapp.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ResolutionGroupName("Torrito")]
[assembly: ExportEffect(typeof(Torrito.Mobile.Afvalapp.Droid.LabelSizeFontToFit), "LabelSizeFontToFit")]
namespace Torrito.Mobile.Afvalapp.Droid
{
    [Preserve(AllMembers = true)]
    public class LabelSizeFontToFit : PlatformEffect
    {
        /// <summary>
        /// Kept so OnDetached can remove the same listener instance that OnAttached added.
        /// </summary>
        ShrinkTextOnLayoutChangeListener _listener;

        protected override void OnAttached()
        {
            TextView control = Control as TextView;

            // Controls that are not a TextView get no listener.
            if (control == null)
                return;

            control.AddOnLayoutChangeListener(_listener = new ShrinkTextOnLayoutChangeListener(control));
        }

        protected override void OnDetached()
        {
            // Any exception during removal is swallowed, so detaching never throws.
            try
            {
                TextView control = Control as TextView;

                if (control == null)
                    return;

                control.RemoveOnLayoutChangeListener(_listener);
            }
            catch (Exception)
            {
            }
        }
    }
}
