// The host's part, which the loader and the game play in the real game: loads the plugin, builds a
// player's graphics and draws its tail speckles once.
// Usage: dotnet run --project examples/Host -- [slugcat] [spearProg]
using System;
using System.Globalization;
using System.Reflection;
using UnityEngine;

// 1. Load the plugin as the loader does: create it and call its private Awake, as Unity does.
ThiccMasterPlugin.Plugin plugin = new ThiccMasterPlugin.Plugin();
typeof(ThiccMasterPlugin.Plugin).GetMethod("Awake", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(plugin, null);

// 2. Build the player's graphics, and lay its tail hanging straight down from the body.
SlugcatStats.Name name = new SlugcatStats.Name(args.Length > 0 ? args[0] : "Spear");
Player player = new Player(name);
player.InitiateGraphicsModule();
PlayerGraphics graphics = (PlayerGraphics)player.graphicsModule;
for (int i = 0; i < graphics.tail.Length; i++)
{
  graphics.tail[i].pos = graphics.tail[i].lastPos = new Vector2(0f, -7f * (i + 1));
  Console.WriteLine($"segment {i}: rad {graphics.tail[i].StretchedRad}, pos ({graphics.tail[i].pos.x}, {graphics.tail[i].pos.y})");
}
Console.WriteLine($"bodyParts: {graphics.bodyParts.Length}");

// 3. Draw the tail speckles once; only the Spear character has them.
if (name != MoreSlugcats.MoreSlugcatsEnums.SlugcatStatsName.Spear)
{
  return;
}
PlayerGraphics.TailSpeckles speckles = new PlayerGraphics.TailSpeckles(graphics, 0);
speckles.spearProg = args.Length > 1 ? float.Parse(args[1], CultureInfo.InvariantCulture) : 0.5f;
RoomCamera.SpriteLeaser sLeaser = new RoomCamera.SpriteLeaser { sprites = new FSprite[speckles.rows * speckles.lines + 1] };
for (int i = 0; i < sLeaser.sprites.Length; i++)
{
  sLeaser.sprites[i] = new FSprite();
}
speckles.DrawSprites(sLeaser, null, 1f, new Vector2(0f, 0f));
for (int i = 0; i < sLeaser.sprites.Length; i++)
{
  FSprite s = sLeaser.sprites[i];
  Console.WriteLine(FormattableString.Invariant($"sprite {i}: x {s.x:F2}, y {s.y:F2}, rotation {s.rotation:F1}, scale ({s.scaleX:F2}, {s.scaleY:F2}), colour ({s.color.r:F2}, {s.color.g:F2}, {s.color.b:F2}), element {s.element?.name}"));
}
