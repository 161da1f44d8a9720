// Stand-in for the BepInEx 5 mod loader: only the members that the plug-in and the example call. It
// is not BepInEx. The host sets Paths.ConfigPath and adds the plug-in to a GameObject.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

using BepInEx.Configuration;
using BepInEx.Logging;

using UnityEngine;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BepInPlugin : Attribute
    {
        public BepInPlugin(string GUID, string Name, string Version)
        {
            this.GUID = GUID;
            this.Name = Name;
            this.Version = Version;
        }

        public string GUID { get; }
        public string Name { get; }
        public string Version { get; }
    }

    public static class Paths
    {
        public static string ConfigPath { get; set; }
    }

    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        /// <summary>
        /// Made before Awake runs, so the plug-in can bind its entries there.
        /// </summary>
        protected BaseUnityPlugin()
        {
            BepInPlugin info = (BepInPlugin)Attribute.GetCustomAttribute(GetType(), typeof(BepInPlugin));
            Config = new ConfigFile(Path.Combine(Paths.ConfigPath, info.GUID + ".cfg"));
            Logger = new ManualLogSource(info.Name);
        }

        public ConfigFile Config { get; }

        protected ManualLogSource Logger { get; }
    }
}

namespace BepInEx.Configuration
{
    public abstract class ConfigEntryBase
    {
        protected ConfigEntryBase(string section, string key)
        {
            Section = section;
            Key = key;
        }

        public string Section { get; }
        public string Key { get; }

        public abstract string ValueText { get; }
    }

    public sealed class ConfigEntry<T> : ConfigEntryBase
    {
        internal ConfigEntry(string section, string key, T value) : base(section, key)
        {
            Value = value;
        }

        public T Value { get; set; }

        public override string ValueText
        {
            get { return Convert.ToString(Value, CultureInfo.InvariantCulture); }
        }
    }

    /// <summary>
    /// A file of [Section] headers and Key = Value lines.
    /// </summary>
    public sealed class ConfigFile
    {
        private readonly string path;
        private readonly Dictionary<string, string> stored = new Dictionary<string, string>();
        private readonly List<ConfigEntryBase> entries = new List<ConfigEntryBase>();

        public ConfigFile(string path)
        {
            this.path = path;

            if (!File.Exists(path))
            {
                return;
            }

            string section = "";

            foreach (string fileLine in File.ReadAllLines(path))
            {
                string line = fileLine.Trim();
                int equals = line.IndexOf('=');

                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    section = line.Substring(1, line.Length - 2);
                }
                else if (equals > 0)
                {
                    stored[section + "\n" + line.Substring(0, equals).Trim()] = line.Substring(equals + 1).Trim();
                }
            }
        }

        /// <summary>
        /// Binding the same section and key twice adds a second entry in this stub, while BepInEx
        /// returns the first one; nothing is written here until Save is called, whereas BepInEx by
        /// default saves the file when an entry is bound or its value set.
        /// </summary>
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue)
        {
            T value = defaultValue;

            if (stored.TryGetValue(section + "\n" + key, out string text))
            {
                value = (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
            }

            ConfigEntry<T> entry = new ConfigEntry<T>(section, key, value);
            entries.Add(entry);
            return entry;
        }

        public void Save()
        {
            StringBuilder text = new StringBuilder();

            foreach (IGrouping<string, ConfigEntryBase> section in entries.GroupBy(entry => entry.Section))
            {
                text.Append($"[{section.Key}]\n");

                foreach (ConfigEntryBase entry in section)
                {
                    text.Append($"{entry.Key} = {entry.ValueText}\n");
                }

                text.Append("\n");
            }

            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text.ToString());
        }
    }
}

namespace BepInEx.Logging
{
    public sealed class ManualLogSource
    {
        private readonly string sourceName;

        public ManualLogSource(string sourceName)
        {
            this.sourceName = sourceName;
        }

        /// <summary>
        /// Writes straight to the console in this stub; in BepInEx a log source passes messages to
        /// the registered log listeners.
        /// </summary>
        public void LogInfo(object data)
        {
            Console.WriteLine($"[Info   :{sourceName}] {data}");
        }

        public void LogError(object data)
        {
            Console.WriteLine($"[Error  :{sourceName}] {data}");
        }
    }
}
