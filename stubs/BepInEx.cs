// Stand-in for the BepInEx loader.
using System;
using System.Collections.Generic;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx
{
    public sealed class BepInPlugin : Attribute
    {
        public BepInPlugin(string guid, string name, string version)
        {
        }
    }

    public sealed class BepInDependency : Attribute
    {
        public enum DependencyFlags
        {
            SoftDependency
        }

        public BepInDependency(string guid, DependencyFlags flags)
        {
        }
    }

    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        protected ManualLogSource Logger { get; } = new ManualLogSource();
    }

    public sealed class PluginInfo
    {
    }
}

namespace BepInEx.Bootstrap
{
    public static class Chainloader
    {
        // The installed plug-ins by GUID.
        public static Dictionary<string, PluginInfo> PluginInfos { get; } = new Dictionary<string, PluginInfo>();
    }
}

namespace BepInEx.Logging
{
    public sealed class ManualLogSource
    {
        /// <summary>
        /// This writes straight to Console with a prefix, while BepInEx's ManualLogSource only
        /// raises a log event for listeners.
        /// </summary>
        public void LogInfo(object data)
        {
            Console.WriteLine("[Info] " + data);
        }

        public void LogWarning(object data)
        {
            Console.WriteLine("[Warning] " + data);
        }
    }
}
