// Stand-in for Android.Runtime, Android.OS, Android.Util, Android.Graphics and Android.Net of Mono.Android.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        /// <summary>
        /// Does nothing here; in Mono.Android it refreshes the app's resource id values.
        /// </summary>
        public static void UpdateIdValues()
        {
        }
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class PreserveAttribute : Attribute
    {
        public bool AllMembers { get; set; }
    }
}

namespace Android.OS
{
    public enum BuildVersionCodes { O = 26, S = 31, Tiramisu = 33 }

    public static class Build
    {
        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => (BuildVersionCodes)Android.Host.Phone.SdkInt;
        }

        public static string Manufacturer => Android.Host.Phone.Manufacturer;
    }

    public class Bundle : Java.Lang.Object
    {
        readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public ICollection<string> KeySet() => _values.Keys.ToList();

        public object Get(string key) => _values.TryGetValue(key, out var value) ? value : null;

        public void PutString(string key, string value) => _values[key] = value;
    }
}

namespace Android.Util
{
    public enum ComplexUnitType { Px = 0, Dip = 1, Sp = 2 }

    public static class Log
    {
        /// <summary>The phone's log.</summary>
        public static event Action<string> Written;

        /// <summary>
        /// Each level returns 0 here; Android's Log methods return the number of bytes written.
        /// </summary>
        public static int Debug(string tag, string msg) => Write("D", tag, msg);
        public static int Warn(string tag, string msg) => Write("W", tag, msg);

        static int Write(string level, string tag, string msg)
        {
            Written?.Invoke(level + "/" + tag + ": " + msg);
            return 0;
        }
    }
}

namespace Android.Graphics
{
    public struct Color
    {
        public Color(int argb)
        {
            ToArgb = argb;
        }

        public int ToArgb { get; }

        public static implicit operator int(Color color) => color.ToArgb;
    }

    public enum TypefaceStyle { Normal = 0, Bold = 1 }

    public class Paint : Java.Lang.Object
    {
        public Paint(float textSize)
        {
            TextSize = textSize;
        }

        public float TextSize { get; }

        /// <summary>The width of the text at the paint's size: about half the size for each character.</summary>
        public float MeasureText(string text) => (text ?? "").Length * TextSize * 0.5f;
    }

    public class Typeface : Java.Lang.Object
    {
        public static Typeface Default { get; } = new Typeface();
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        readonly string _text;

        Uri(string text)
        {
            _text = text;
        }

        public static Uri Parse(string uriString) => new Uri(uriString);

        /// <summary>
        /// The scheme is lowercased here; Android's Uri returns it as written and leaves case
        /// folding to normalizeScheme.
        /// </summary>
        public string Scheme => _text.Contains(':') ? _text.Substring(0, _text.IndexOf(':')).ToLowerInvariant() : null;

        public override string ToString() => _text;
    }
}
