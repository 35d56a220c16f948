// Part of the phone stand-in: a phone for the console and the tests. Each launch is a fresh start of the app's process: it loads the app into a context of its own, as a new process would.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Loader;

namespace Handset
{
    public sealed class PhoneApp : IDisposable
    {
        sealed class ProcessContext : AssemblyLoadContext
        {
            readonly string _directory;

            public ProcessContext(string directory) : base("phone process")
            {
                _directory = directory;
            }

            protected override Assembly Load(AssemblyName name)
            {
                var path = Path.Combine(_directory, name.Name + ".dll");
                return File.Exists(path) ? LoadFromAssemblyPath(path) : null;
            }
        }

        readonly object _phone;
        readonly MethodInfo _send;

        PhoneApp(object phone)
        {
            _phone = phone;
            _send = phone.GetType().GetMethod("Send");
            Screen = (string)phone.GetType().GetMethod("Start").Invoke(phone, null);
        }

        /// <summary>The screen after the last command.</summary>
        public string Screen { get; private set; }

        /// <summary>
        /// Starts the phone and the app on it. Settings (each also TORRITO_PHONE_NAME in the
        /// environment): data (folder kept across starts), locale, apiLevel, manufacturer, model,
        /// fontScale, gps ("lat,lon"), playServices and hibernation ("yes"/"no").
        /// </summary>
        public static PhoneApp Launch(IDictionary<string, string> settings)
        {
            var location = typeof(PhoneApp).Assembly.Location;
            var context = new ProcessContext(Path.GetDirectoryName(location));
            var type = context.LoadFromAssemblyPath(location).GetType(typeof(Phone).FullName);
            return new PhoneApp(Activator.CreateInstance(type, new Dictionary<string, string>(settings)));
        }

        /// <summary>Carries out one command and gives the screen after it.</summary>
        public string Send(string command)
        {
            try
            {
                return Screen = (string)_send.Invoke(_phone, new object[] { command });
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }

        public void Dispose()
        {
            ((IDisposable)_phone).Dispose();
        }
    }
}
