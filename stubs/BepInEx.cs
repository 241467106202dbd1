// Stand-in for the BepInEx mod loader, which can't be had here: only the members the plugin calls
// and the host needs to load it, written from those calls.
using System;
using System.Reflection;
using BepInEx.Logging;

namespace BepInEx
{
  /// <summary>
  /// Marks a class as a plugin, with its identifier, display name and version.
  /// </summary>
  [AttributeUsage(AttributeTargets.Class)]
  public class BepInPlugin : Attribute
  {
    public string GUID { get; }
    public string Name { get; }
    public string Version { get; }

    public BepInPlugin(string GUID, string Name, string Version)
    {
      this.GUID = GUID;
      this.Name = Name;
      this.Version = Version;
    }
  }

  /// <summary>
  /// Base of every plugin; gives it a log source named after its BepInPlugin Name.
  /// </summary>
  public abstract class BaseUnityPlugin
  {
    protected ManualLogSource Logger { get; }

    protected BaseUnityPlugin()
    {
      Logger = new ManualLogSource(GetType().GetCustomAttribute<BepInPlugin>().Name);
    }
  }
}

namespace BepInEx.Logging
{
  /// <summary>
  /// A named log source that writes to the console.
  /// </summary>
  public class ManualLogSource
  {
    public string SourceName { get; }

    public ManualLogSource(string sourceName)
    {
      SourceName = sourceName;
    }

    public void LogInfo(object data)
    {
      Console.WriteLine($"[Info   :{SourceName}] {data}");
    }
  }
}
