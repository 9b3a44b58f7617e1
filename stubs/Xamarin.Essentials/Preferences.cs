// Stand-in for Xamarin.Essentials.Preferences: values kept in a SharedPreferences-style XML file
// in the app's folder (Android.StandIn.Phone.AppFolder), read and written on each call.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.StandIn;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Handles only string and bool values, with no sharedName overloads and no Remove, Clear or
    /// ContainsKey, unlike Essentials' Preferences.
    /// </summary>
    public static class Preferences
    {
        private static readonly object Gate = new object();

        private static string FilePath => Path.Combine(Phone.AppFolder, "shared_prefs", "xamarinessentials.xml");

        public static string Get(string key, string defaultValue) => Read(key) ?? defaultValue;

        public static bool Get(string key, bool defaultValue)
        {
            var text = Read(key);
            return text == null ? defaultValue : bool.Parse(text);
        }

        public static void Set(string key, string value) => Write(key, "string", value);

        public static void Set(string key, bool value) => Write(key, "boolean", value ? "true" : "false");

        private static string Read(string key)
        {
            lock (Gate)
            {
                var entry = Load().Elements().FirstOrDefault(e => (string)e.Attribute("name") == key);
                if (entry == null) return null;
                return entry.Name == "string" ? entry.Value : (string)entry.Attribute("value");
            }
        }

        /// <summary>A null string removes the key, as Essentials does.</summary>
        private static void Write(string key, string type, string value)
        {
            lock (Gate)
            {
                var map = Load();
                map.Elements().Where(e => (string)e.Attribute("name") == key).Remove();
                if (value != null)
                {
                    map.Add(type == "string"
                        ? new XElement("string", new XAttribute("name", key), value)
                        : new XElement(type, new XAttribute("name", key), new XAttribute("value", value)));
                }
                Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                new XDocument(map).Save(FilePath);
            }
        }

        private static XElement Load() => File.Exists(FilePath) ? XDocument.Load(FilePath).Root : new XElement("map");
    }
}
