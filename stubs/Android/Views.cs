// Stand-in for Android.Views and Android.Widget of Mono.Android: views that keep what the app sets on them.
using System.Collections.Generic;
using Android.Content;

namespace Android.Views
{
    public enum TextAlignment { ViewStart = 5 }

    [System.Flags]
    public enum GravityFlags { Start = 0x00800003 }

    public class View : Java.Lang.Object
    {
        readonly List<IOnLayoutChangeListener> _layoutListeners = new List<IOnLayoutChangeListener>();

        public View(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        public TextAlignment TextAlignment { get; set; }

        /// <summary>
        /// Empty here, unlike Android, which sets the background colour.
        /// </summary>
        public void SetBackgroundColor(Android.Graphics.Color color)
        {
        }

        /// <summary>
        /// Only stored; this stub never calls them, unlike Android on layout changes.
        /// </summary>
        public void AddOnLayoutChangeListener(IOnLayoutChangeListener listener) => _layoutListeners.Add(listener);

        public void RemoveOnLayoutChangeListener(IOnLayoutChangeListener listener) => _layoutListeners.Remove(listener);

        public interface IOnLayoutChangeListener
        {
            void OnLayoutChange(View v, int left, int top, int right, int bottom, int oldLeft, int oldTop, int oldRight, int oldBottom);
        }
    }

    public class ViewGroup : View
    {
        readonly List<View> _children = new List<View>();

        public ViewGroup(Context context) : base(context)
        {
        }

        /// <summary>
        /// A negative index throws here, unlike Android, which gives null.
        /// </summary>
        public View GetChildAt(int index) => index < _children.Count ? _children[index] : null;

        public void AddView(View child) => _children.Add(child);
    }
}

namespace Android.Widget
{
    using Android.Util;
    using Android.Views;

    public class TextView : View
    {
        public TextView(Context context) : base(context)
        {
        }

        public string Text { get; set; }

        /// <summary>Text size in pixels.</summary>
        public float TextSize { get; set; } = 14;

        public GravityFlags Gravity { get; set; }

        public void SetTextSize(ComplexUnitType unit, float size)
        {
            TextSize = unit == ComplexUnitType.Px ? size : size * (unit == ComplexUnitType.Sp ? Android.Host.Phone.FontScale : 1f) * Android.Host.Phone.DensityDpi / 160f;
        }

        /// <summary>
        /// Empty here, unlike Android, which sets the text colour.
        /// </summary>
        public void SetTextColor(Android.Graphics.Color color)
        {
        }

        public void SetTypeface(Android.Graphics.Typeface typeface, Android.Graphics.TypefaceStyle style)
        {
        }

        public Android.Graphics.Paint Paint => new Android.Graphics.Paint(TextSize);
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context)
        {
        }
    }

    public class ListView : ViewGroup
    {
        public ListView(Context context) : base(context)
        {
        }
    }
}
