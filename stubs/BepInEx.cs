/*
 * Stand-in for BepInEx 5, the mod loader (a host program): plug-in base class, plug-in info and
 * attributes, a console log source, and one loader method that starts a plug-in as the loader does.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using BepInEx.Logging;

namespace BepInEx {
    public class BaseUnityPlugin {
        protected internal ManualLogSource Logger { get; internal set; }
        public PluginInfo Info { get; internal set; }
    }

    public class PluginInfo {
        public BaseUnityPlugin Instance { get; internal set; }
        public string Location { get; internal set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute {
        public readonly string GUID, Name;

        public BepInPlugin(string guid, string name, string version) {
            GUID = guid;
            Name = name;
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class BepInDependency : Attribute {
        public enum DependencyFlags { HardDependency = 1 }

        public BepInDependency(string guid, DependencyFlags flags) { }
    }
}

namespace BepInEx.Bootstrap {
    public static class Chainloader {
        public static Dictionary<string, PluginInfo> PluginInfos { get; } = new Dictionary<string, PluginInfo>();

        // Creates the plug-in, lists it under its GUID and calls its Awake, as the loader does.
        public static void Load(Type type, string location) {
            var meta = type.GetCustomAttribute<BepInPlugin>();
            var plugin = (BaseUnityPlugin)Activator.CreateInstance(type);
            plugin.Info = new PluginInfo { Instance = plugin, Location = location };
            plugin.Logger = new ManualLogSource(meta.Name);
            PluginInfos[meta.GUID] = plugin.Info;
            MethodInfo awake = type.GetMethod("Awake", BindingFlags.Instance | BindingFlags.NonPublic);
            awake?.Invoke(plugin, null);
        }
    }
}

namespace BepInEx.Logging {
    public class ManualLogSource {
        private readonly string name;

        public ManualLogSource(string name) {
            this.name = name;
        }

        public void LogInfo(object data) => Console.WriteLine("[Info   :" + name + "] " + data);
        public void LogWarning(object data) => Console.WriteLine("[Warning:" + name + "] " + data);
    }
}
