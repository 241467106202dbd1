/*
 * Constants used by the BepInPlugin attribute and as the Harmony instance ID.
 */
namespace ThiccMasterPlugin
{
  public static class PluginInfo
  {
    public const string PLUGIN_GUID = "ThiccMaster";
    public const string PLUGIN_NAME = "ThiccMaster";
    public const string PLUGIN_VERSION = "1.0.0";
  }
}
