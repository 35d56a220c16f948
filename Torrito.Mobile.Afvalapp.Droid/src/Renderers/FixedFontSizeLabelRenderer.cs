/*
 * Renderer for FixedFontLabel that sets the native text size in density-independent pixels from
 * the label's FixedFontSize. Because the unit is dip rather than sp, the size is not affected by
 * the user's font-scale setting.
 */
using Android.Content;
using Android.Util;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Torrito.Mobile.Afvalapp.Interfaces;
using Torrito.Mobile.Afvalapp.Droid.Renderers;
using Torrito.Mobile.Afvalapp.Controls;

[assembly: ExportRenderer(typeof(FixedFontLabel), typeof(FixedFontSizeLabelRenderer))]
namespace Torrito.Mobile.Afvalapp.Droid.Renderers
{
    public class FixedFontSizeLabelRenderer : LabelRenderer
    {
        public FixedFontSizeLabelRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);

            var fixedFontLabel = e.NewElement as FixedFontLabel;
            // Labels of other types keep the base renderer's sizing.
            if (fixedFontLabel == null)
            {
                return;
            }

            var fontService = DependencyService.Get<IFontService>();

            var densityDpi = fontService.GetDensityDpi();
            // Sizes are Micro 12, Small 18, Medium 36 and Large 44 dip, with Default or any other
            // value giving 30. For example, NamedSize.Large gives 44 dip, which Android draws as
            // 88 pixels at 320 dpi (44 × 320 / 160).
            switch (fixedFontLabel.FixedFontSize)
            {
                case NamedSize.Micro:
                    Control.SetTextSize(ComplexUnitType.Dip, 12f);
                    break;
                case NamedSize.Small:
                    Control.SetTextSize(ComplexUnitType.Dip, 18f);
                    break;
                case NamedSize.Default:
                default:
                    Control.SetTextSize(ComplexUnitType.Dip, 30f);
                    break;
                case NamedSize.Medium:
                    Control.SetTextSize(ComplexUnitType.Dip, 36f);
                    break;
                case NamedSize.Large:
                    Control.SetTextSize(ComplexUnitType.Dip, 44f);
                    break;
            }
        }
    }
}
