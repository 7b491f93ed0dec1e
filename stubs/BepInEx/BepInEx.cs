// Stand-in for the BepInEx plug-in loader: BaseUnityPlugin, BepInPlugin, Paths, the config file with
// KeyboardShortcut hotkeys, and the logging hub (ManualLogSource, Logger.Listeners, ILogListener).
// The host plays the loader's part: it sets Paths, then adds the plug-in to a GameObject.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx.Configuration;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        public string GUID { get; }
        public string Name { get; }
        /// <summary>
        /// Version stays the raw string here, whereas BepInEx's own attribute parses it into a
        /// System.Version.
        /// </summary>
        public string Version { get; }
        public BepInPlugin(string guid, string name, string version) { GUID = guid; Name = name; Version = version; }
    }

    public static class Paths
    {
        public static string PluginPath = AppContext.BaseDirectory;
        public static string ConfigPath = Path.Combine(AppContext.BaseDirectory, "config");
    }

    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        protected BaseUnityPlugin()
        {
            // With no BepInPlugin attribute, this stub falls back to the type's name, whereas
            // BepInEx's own BaseUnityPlugin throws an InvalidOperationException.
            var info = GetType().GetCustomAttribute<BepInPlugin>();
            Logger = BepInEx.Logging.Logger.CreateLogSource(info?.Name ?? GetType().Name);
            Config = new ConfigFile(Path.Combine(Paths.ConfigPath, (info?.GUID ?? GetType().Name) + ".cfg"));
        }
        public ManualLogSource Logger { get; }
        public ConfigFile Config { get; }
    }
}

namespace BepInEx.Configuration
{
    public struct KeyboardShortcut
    {
        public KeyCode MainKey { get; }
        public KeyCode[] Modifiers { get; }
        public KeyboardShortcut(KeyCode mainKey, params KeyCode[] modifiers) { MainKey = mainKey; Modifiers = modifiers ?? Array.Empty<KeyCode>(); }

        /// <summary>True on the frame the main key goes down while every modifier is held.</summary>
        public bool IsDown() => MainKey != KeyCode.None && Input.GetKeyDown(MainKey) && Modifiers.All(Input.GetKey);

        public override string ToString() => string.Join(" + ", new[] { MainKey }.Concat(Modifiers));
        public static KeyboardShortcut Deserialize(string s)
        {
            // An unknown key name throws here, whereas BepInEx logs the error and returns
            // KeyboardShortcut.Empty.
            var keys = s.Split('+').Select(k => Enum.Parse<KeyCode>(k.Trim())).ToArray();
            return new KeyboardShortcut(keys[0], keys.Skip(1).ToArray());
        }
    }

    public class ConfigEntry<T>
    {
        /// <summary>
        /// In this stub, setting Value neither saves the file nor raises an event, whereas BepInEx
        /// raises SettingChanged and saves by default.
        /// </summary>
        public T Value { get; set; }
        public string Description { get; internal set; }
    }

    /// <summary>A plain "[Section]" / "Key = value" file, read when an entry is bound and written after.</summary>
    public class ConfigFile
    {
        private readonly string _path;
        private readonly Dictionary<(string, string), (object value, string desc)> _entries = new();
        public ConfigFile(string path) { _path = path; }

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description = null)
        {
            // Binding the same section and key again makes a new entry in this stub, whereas
            // BepInEx returns the entry that is already bound.
            var entry = new ConfigEntry<T> { Value = Read(section, key, defaultValue), Description = description };
            _entries[(section, key)] = (entry.Value, description);
            Save();
            return entry;
        }

        private T Read<T>(string section, string key, T fallback)
        {
            if (!File.Exists(_path)) return fallback;
            string current = null;
            foreach (string line in File.ReadLines(_path))
            {
                string l = line.Trim();
                if (l.StartsWith("[")) current = l.Trim('[', ']');
                else if (current == section && l.StartsWith(key + " ="))
                {
                    string v = l.Substring(key.Length + 2).Trim();
                    if (typeof(T) == typeof(KeyboardShortcut)) return (T)(object)KeyboardShortcut.Deserialize(v);
                    return (T)Convert.ChangeType(v, typeof(T));
                }
            }
            return fallback;
        }

        private void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(_path));
            var lines = new List<string>();
            foreach (var group in _entries.GroupBy(e => e.Key.Item1))
            {
                lines.Add($"[{group.Key}]");
                foreach (var e in group) lines.AddRange(new[] { $"# {e.Value.desc}", $"{e.Key.Item2} = {e.Value.value}", "" });
            }
            File.WriteAllLines(_path, lines);
        }
    }
}

namespace BepInEx.Logging
{
    [Flags]
    public enum LogLevel { None = 0, Fatal = 1, Error = 2, Warning = 4, Message = 8, Info = 16, Debug = 32, All = 63 }

    public interface ILogSource { string SourceName { get; } }

    public class LogEventArgs : EventArgs
    {
        public object Data { get; }
        public LogLevel Level { get; }
        public ILogSource Source { get; }
        public LogEventArgs(object data, LogLevel level, ILogSource source) { Data = data; Level = level; Source = source; }
        public override string ToString() => $"[{Level,-7}:{Source?.SourceName,10}] {Data}";
    }

    public interface ILogListener : IDisposable
    {
        void LogEvent(object sender, LogEventArgs eventArgs);
    }

    public class ManualLogSource : ILogSource
    {
        public string SourceName { get; }
        public ManualLogSource(string sourceName) { SourceName = sourceName; }
        public void Log(LogLevel level, object data)
        {
            var args = new LogEventArgs(data, level, this);
            foreach (var l in Logger.Listeners.ToList()) l.LogEvent(this, args);
        }
        public void LogFatal(object data) => Log(LogLevel.Fatal, data);
        public void LogError(object data) => Log(LogLevel.Error, data);
        public void LogWarning(object data) => Log(LogLevel.Warning, data);
        public void LogMessage(object data) => Log(LogLevel.Message, data);
        public void LogInfo(object data) => Log(LogLevel.Info, data);
        public void LogDebug(object data) => Log(LogLevel.Debug, data);
    }

    public static class Logger
    {
        /// <summary>Every log event of every source goes to each listener; the host adds one that prints.</summary>
        public static ICollection<ILogListener> Listeners { get; } = new List<ILogListener>();
        public static ManualLogSource CreateLogSource(string sourceName) => new ManualLogSource(sourceName);
    }
}
