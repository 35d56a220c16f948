using Android.Util;
using Android.Views;
using Android.Widget;

namespace Torrito.Mobile.Afvalapp.Droid.Renderers
{
    /// <summary>
    /// Each time the text view is laid out, its text size is lowered one pixel at a time until the
    /// text fits its width, but not below a readable minimum.
    /// </summary>
    public class ShrinkTextOnLayoutChangeListener : Java.Lang.Object, View.IOnLayoutChangeListener
    {
        const float MinimumTextSize = 10f;

        readonly TextView _textView;

        public ShrinkTextOnLayoutChangeListener(TextView textView)
        {
            _textView = textView;
        }

        public void OnLayoutChange(View v, int left, int top, int right, int bottom, int oldLeft, int oldTop, int oldRight, int oldBottom)
        {
            var width = right - left;
            if (width <= 0)
                return;

            while (_textView.TextSize > MinimumTextSize && _textView.Paint.MeasureText(_textView.Text) > width)
                _textView.SetTextSize(ComplexUnitType.Px, _textView.TextSize - 1);
        }
    }
}
