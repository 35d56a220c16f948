// Stand-in for the Java types of Mono.Android that the app uses.
using System;

namespace Java.Lang
{
    public class Object
    {
        readonly object _value;

        public Object()
        {
        }

        internal Object(object value)
        {
            _value = value;
        }

        public static explicit operator int(Object value) => Convert.ToInt32(value._value);

        public override string ToString() => _value?.ToString() ?? base.ToString();
    }

    public interface IRunnable
    {
        void Run();
    }
}

namespace Java.Util
{
    public class Locale : Java.Lang.Object
    {
        readonly string _tag;

        Locale(string tag)
        {
            _tag = tag;
        }

        /// <summary>The phone's locale, written as Android writes it ("nl_NL").</summary>
        public static Locale Default => new Locale(Android.Host.Phone.Locale);

        public override string ToString() => _tag;
    }
}

namespace Java.Util.Concurrent
{
    public interface IExecutor
    {
        void Execute(Java.Lang.IRunnable command);
    }

    public interface IFuture
    {
        Java.Lang.Object Get();
    }
}
