// Stand-in for the BepInEx plug-in loader: its attributes, the plug-in base class with its config
// file, and the PatchAll(Type) overload of the loader's Harmony.
using System;
using System.IO;
using System.Reflection;
using UnityEngine;

namespace BepInEx
{
    public class BepInPlugin : Attribute
    {
        public string GUID;

        public BepInPlugin(string GUID, string Name, string Version)
        {
            this.GUID = GUID;
        }
    }

    public class BepInDependency : Attribute
    {
        public BepInDependency(string GUID)
        {
        }
    }

    public class BaseUnityPlugin : MonoBehaviour
    {
        public Configuration.ConfigFile Config;

        public BaseUnityPlugin()
        {
            Config = new Configuration.ConfigFile(Path.Combine("BepInEx", "config", GetType().GetCustomAttribute<BepInPlugin>().GUID + ".cfg"));
        }
    }
}

namespace BepInEx.Configuration
{
    public class ConfigEntry<T>
    {
        public T Value;
    }

    public class ConfigFile
    {
        private readonly string[] m_lines;

        public ConfigFile(string path)
        {
            m_lines = File.Exists(path) ? File.ReadAllLines(path) : new string[0];
        }

        // The value of the `key = value` line under [section], else the default.
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
        {
            ConfigEntry<T> entry = new ConfigEntry<T> { Value = defaultValue };
            string current = null;
            foreach (string line in m_lines)
            {
                string[] parts = line.Trim().Split('=', 2);
                if (parts[0].StartsWith("["))
                {
                    current = parts[0].Trim('[', ']');
                }
                else if (current == section && parts.Length == 2 && parts[0].Trim() == key)
                {
                    entry.Value = (T)Convert.ChangeType(parts[1].Trim(), typeof(T));
                }
            }
            return entry;
        }
    }
}

namespace BepInEx.Logging
{
    // Only so that the namespace that the plug-in imports exists.
    internal class LogSource
    {
    }
}

namespace HarmonyLib
{
    public static class HarmonyExtensions
    {
        public static void PatchAll(this Harmony harmony, Type type)
        {
            harmony.CreateClassProcessor(type).Patch();
        }
    }
}
