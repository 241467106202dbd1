/*
 * BepInEx entry point: Awake stores the logger in a static field for shared use and applies every
 * Harmony patch class in this assembly.
 */
using BepInEx;
using HarmonyLib;
using System.Reflection;
using BepInEx.Logging;

namespace ThiccMasterPlugin;

[BepInPlugin(PluginInfo.PLUGIN_GUID, PluginInfo.PLUGIN_NAME, PluginInfo.PLUGIN_VERSION)]
public class Plugin : BaseUnityPlugin
{
    public static ManualLogSource Log;

    private void Awake()
    {
        Log = Logger;
        new Harmony(PluginInfo.PLUGIN_GUID).PatchAll(Assembly.GetExecutingAssembly());
        Logger.LogInfo($"Plugin {PluginInfo.PLUGIN_GUID} is loaded!");
    }
}
