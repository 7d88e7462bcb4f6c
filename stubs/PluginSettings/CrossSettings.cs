/*
 * Stand-in for the Plugin.Settings package (Xam.Plugins.Settings), which no package registry here
 * serves. It holds only what the app calls: CrossSettings.Current with GetValueOrDefault and
 * AddOrUpdateValue for bool, string, int and double. Values are kept in one XML file,
 * Settings.xml, in the app's local folder (SettingsDirectory), so they survive a restart. The file
 * is read when the folder is first used and written after every change.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings.Abstractions
{
    public interface ISettings
    {
        bool GetValueOrDefault(string key, bool defaultValue);
        string GetValueOrDefault(string key, string defaultValue);
        int GetValueOrDefault(string key, int defaultValue);
        double GetValueOrDefault(string key, double defaultValue);

        bool AddOrUpdateValue(string key, bool value);
        bool AddOrUpdateValue(string key, string value);
        bool AddOrUpdateValue(string key, int value);
        bool AddOrUpdateValue(string key, double value);
    }
}

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        private static readonly ISettings _current = new SettingsImplementation();

        /// <summary>
        /// Folder of the settings file; a host sets it to the app's local folder before the first
        /// setting is read.
        /// </summary>
        public static string SettingsDirectory { get; set; } =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Pritarix", "AtomDownloader");

        public static ISettings Current => _current;
    }

    public class SettingsImplementation : ISettings
    {
        private readonly object _lock = new object();
        private Dictionary<string, string> _values;
        private string _loadedFrom;

        private string FilePath => Path.Combine(CrossSettings.SettingsDirectory, "Settings.xml");

        public bool GetValueOrDefault(string key, bool defaultValue) =>
            TryGet(key, out var text) && bool.TryParse(text, out var value) ? value : defaultValue;

        public string GetValueOrDefault(string key, string defaultValue) =>
            TryGet(key, out var text) ? text : defaultValue;

        public int GetValueOrDefault(string key, int defaultValue) =>
            TryGet(key, out var text) && int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out var value) ? value : defaultValue;

        public double GetValueOrDefault(string key, double defaultValue) =>
            TryGet(key, out var text) && double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var value) ? value : defaultValue;

        public bool AddOrUpdateValue(string key, bool value) => Set(key, value.ToString());
        public bool AddOrUpdateValue(string key, string value) => Set(key, value);
        public bool AddOrUpdateValue(string key, int value) => Set(key, value.ToString(CultureInfo.InvariantCulture));
        public bool AddOrUpdateValue(string key, double value) => Set(key, value.ToString("R", CultureInfo.InvariantCulture));

        private bool TryGet(string key, out string text)
        {
            lock (_lock)
            {
                return Values().TryGetValue(key, out text);
            }
        }

        private bool Set(string key, string value)
        {
            lock (_lock)
            {
                var values = Values();
                // A null string removes the key, so the default is read again.
                if (value == null)
                    values.Remove(key);
                else
                    values[key] = value;
                Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                new XDocument(new XElement("settings",
                    values.Select(p => new XElement("setting", new XAttribute("key", p.Key), p.Value)))).Save(FilePath);
                return true;
            }
        }

        /// <summary>
        /// The values of the current settings file, read again when SettingsDirectory has changed.
        /// </summary>
        private Dictionary<string, string> Values()
        {
            var path = FilePath;
            if (_values == null || _loadedFrom != path)
            {
                _values = new Dictionary<string, string>();
                _loadedFrom = path;
                if (File.Exists(path))
                {
                    foreach (var element in XDocument.Load(path).Root.Elements("setting"))
                        _values[(string)element.Attribute("key")] = element.Value;
                }
            }
            return _values;
        }
    }
}
