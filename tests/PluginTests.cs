/*
 * Checks that loading the plugin registers its two Harmony patches under the plugin's GUID, and
 * that the graphics postfix changes the tail of a Spear player's PlayerGraphics and of nothing
 * else. Loader runs Awake through reflection from its static constructor, so each test triggers it
 * by building a player through Loader.Player.
 */
using System.Linq;
using System.Reflection;
using HarmonyLib;
using MoreSlugcats;
using ThiccMasterPlugin;
using Xunit;

// Some tests set the stand-in game's static settings, so none run in parallel.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ThiccMasterPlugin.Tests
{
  /// <summary>
  /// Loads the plugin once per test run, as the loader does: creates it and calls its private Awake.
  /// </summary>
  static class Loader
  {
    /// <summary>
    /// A static constructor runs once per test run, on first use of Loader, so Awake is invoked
    /// only once here.
    /// </summary>
    static Loader()
    {
      typeof(Plugin).GetMethod("Awake", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(new Plugin(), null);
    }

    /// <summary>
    /// A player of that slugcat with its graphics initiated through the patched method.
    /// </summary>
    public static Player Player(SlugcatStats.Name name)
    {
      Player player = new Player(name);
      player.InitiateGraphicsModule();
      return player;
    }
  }

  public class PluginTests
  {
    [Fact]
    public void AwakeSetsTheLogAndRegistersBothPatchesUnderTheGuid()
    {
      // This player is built only to trigger Loader's static constructor, so Plugin.Log is set
      // before it is read.
      Loader.Player(SlugcatStats.Name.White);
      Assert.Equal("ThiccMaster", Plugin.Log.SourceName);
      Patches init = Harmony.GetPatchInfo(AccessTools.Method(typeof(Player), nameof(Player.InitiateGraphicsModule)));
      Patches draw = Harmony.GetPatchInfo(AccessTools.Method(typeof(PlayerGraphics.TailSpeckles), nameof(PlayerGraphics.TailSpeckles.DrawSprites)));
      // Assert.Single fails on zero or several postfixes, so a duplicate registration shows up
      // here.
      Assert.Equal(PluginInfo.PLUGIN_GUID, Assert.Single(init.Postfixes).owner);
      Assert.Equal(PluginInfo.PLUGIN_GUID, Assert.Single(draw.Prefixes).owner);
    }

    [Fact]
    public void SpearGetsSixNarrowingSegmentsInPlaceOfTheStockTail()
    {
      PlayerGraphics graphics = (PlayerGraphics)Loader.Player(MoreSlugcatsEnums.SlugcatStatsName.Spear).graphicsModule;
      Assert.Equal(new[] { 10f, 8f, 6f, 4f, 2f, 1f }, graphics.tail.Select(t => t.StretchedRad));
      // Seven is the one leading body part plus the six tail segments.
      Assert.Equal(7, graphics.bodyParts.Length);
      Assert.Equal(graphics.tail, graphics.bodyParts.OfType<TailSegment>());
    }

    [Fact]
    public void OtherSlugcatsAndPlainGraphicsModulesAreLeftAlone()
    {
      Player white = Loader.Player(SlugcatStats.Name.White);
      // This module is built directly rather than through the patched method, so it gives the
      // stock radii to compare against.
      PlayerGraphics stock = new PlayerGraphics(white);
      PlayerGraphics graphics = (PlayerGraphics)white.graphicsModule;
      Assert.Equal(stock.tail.Select(t => t.StretchedRad), graphics.tail.Select(t => t.StretchedRad));
      Assert.Equal(graphics.tail, graphics.bodyParts.OfType<TailSegment>());

      Player spear = new Player(MoreSlugcatsEnums.SlugcatStatsName.Spear);
      GraphicsModule plain = new GraphicsModule(spear);
      // InitiateGraphicsModule creates nothing when a module is already set, and the asserts
      // expect the postfix to leave a module that is not PlayerGraphics untouched, with bodyParts
      // still null.
      spear.graphicsModule = plain;
      spear.InitiateGraphicsModule();
      Assert.Same(plain, spear.graphicsModule);
      Assert.Null(plain.bodyParts);
    }
  }
}
