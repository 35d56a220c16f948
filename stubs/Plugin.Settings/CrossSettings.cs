// Stand-in for Plugin.Settings: the app's settings, kept in a JSON file in the phone's data folder so they last across starts.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings
{
    /// <summary>
    /// FilePath has no counterpart in the plugin, which keeps values in the platform's preferences
    /// store, such as SharedPreferences on Android and NSUserDefaults on iOS.
    /// </summary>
    public static class CrossSettings
    {
        /// <summary>The file the settings live in; the phone points it into its data folder.</summary>
        public static string FilePath { get; set; } = Path.Combine(Path.GetTempPath(), "torrito-settings.json");

        public static ISettings Current { get; } = new FileSettings();
    }

    class FileSettings : ISettings
    {
        readonly object _lock = new object();
        string _loadedPath;
        Dictionary<string, JToken> _values;

        /// <summary>The values of the current file, read again when the file path changes.</summary>
        Dictionary<string, JToken> Load()
        {
            if (_loadedPath != CrossSettings.FilePath)
            {
                _loadedPath = CrossSettings.FilePath;
                _values = File.Exists(_loadedPath)
                    ? JsonConvert.DeserializeObject<Dictionary<string, JToken>>(File.ReadAllText(_loadedPath))
                    : new Dictionary<string, JToken>();
            }
            return _values;
        }

        T Get<T>(string key, T defaultValue)
        {
            lock (_lock)
                return Load().TryGetValue(key, out var value) ? value.ToObject<T>() : defaultValue;
        }

        bool Set<T>(string key, T value)
        {
            lock (_lock)
            {
                var values = Load();
                values[key] = value == null ? JValue.CreateNull() : JToken.FromObject(value);
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(CrossSettings.FilePath)));
                File.WriteAllText(CrossSettings.FilePath, JsonConvert.SerializeObject(values, Formatting.Indented));
                return true;
            }
        }

        public string GetValueOrDefault(string key, string defaultValue) => Get(key, defaultValue);
        public bool GetValueOrDefault(string key, bool defaultValue) => Get(key, defaultValue);
        public int GetValueOrDefault(string key, int defaultValue) => Get(key, defaultValue);
        public long GetValueOrDefault(string key, long defaultValue) => Get(key, defaultValue);
        public double GetValueOrDefault(string key, double defaultValue) => Get(key, defaultValue);

        public bool AddOrUpdateValue(string key, string value) => Set(key, value);
        public bool AddOrUpdateValue(string key, bool value) => Set(key, value);
        public bool AddOrUpdateValue(string key, int value) => Set(key, value);
        public bool AddOrUpdateValue(string key, long value) => Set(key, value);
        public bool AddOrUpdateValue(string key, double value) => Set(key, value);
    }
}

namespace Plugin.Settings.Abstractions
{
    /// <summary>
    /// This covers only string, bool, int, long and double, while the plugin's ISettings also takes
    /// other value types and an optional file name, and has Remove, Clear and Contains.
    /// </summary>
    public interface ISettings
    {
        string GetValueOrDefault(string key, string defaultValue);
        bool GetValueOrDefault(string key, bool defaultValue);
        int GetValueOrDefault(string key, int defaultValue);
        long GetValueOrDefault(string key, long defaultValue);
        double GetValueOrDefault(string key, double defaultValue);
        bool AddOrUpdateValue(string key, string value);
        bool AddOrUpdateValue(string key, bool value);
        bool AddOrUpdateValue(string key, int value);
        bool AddOrUpdateValue(string key, long value);
        bool AddOrUpdateValue(string key, double value);
    }
}
