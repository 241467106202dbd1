/*
 * Draws a Spear tail's speckles through the patched TailSpeckles.DrawSprites and checks their
 * placement, rotation, scale and colour, along with the SpinePosition helper. Tail lays the
 * segments on a straight line, and Draw allocates the sprites and draws them once. Sprites 0 to 20
 * are read as speckles, three lines to a row, and sprite 21 as the spear marker.
 */
using System.Collections.Generic;
using System.Linq;
using MoreSlugcats;
using UnityEngine;
using Xunit;
using static ThiccMasterPlugin.PlayerGraphicsPatch.PlayerGraphics_TailSpeckles_DrawSprites;

namespace ThiccMasterPlugin.Tests
{
  public class TailSpecklesTests
  {
    static readonly SlugcatStats.Name Spear = MoreSlugcatsEnums.SlugcatStatsName.Spear;

    /// <summary>
    /// A Spear player's graphics with its tail laid in a straight line from the origin, one step apart.
    /// </summary>
    static PlayerGraphics Tail(Vector2 step)
    {
      PlayerGraphics graphics = (PlayerGraphics)Loader.Player(Spear).graphicsModule;
      for (int i = 0; i < graphics.tail.Length; i++)
      {
        // Setting lastPos equal to pos gives the same position for any timeStacker; a step of (0,
        // -7) puts the segments at y -7, -14, and so on down to -42.
        graphics.tail[i].pos = graphics.tail[i].lastPos = step * (i + 1);
      }
      return graphics;
    }

    /// <summary>
    /// Draws the speckles of that tail once through the patched DrawSprites.
    /// </summary>
    static FSprite[] Draw(PlayerGraphics.TailSpeckles speckles, float timeStacker = 1f)
    {
      // With 7 rows and 3 lines this makes 22 sprites: 21 speckles at index row * 3 + line, then
      // the marker at 21.
      RoomCamera.SpriteLeaser sLeaser = new RoomCamera.SpriteLeaser { sprites = new FSprite[speckles.rows * speckles.lines + 1] };
      for (int i = 0; i < sLeaser.sprites.Length; i++)
      {
        sLeaser.sprites[i] = new FSprite();
      }
      speckles.DrawSprites(sLeaser, null, timeStacker, new Vector2(0f, 0f));
      return sLeaser.sprites;
    }

    static FSprite[] Draw(Vector2 step, float spearProg) => Draw(new PlayerGraphics.TailSpeckles(Tail(step), 0) { spearProg = spearProg });

    [Fact]
    public void RowsLieAcrossAHangingTailWithinItsRadiusAndTurnedAlongIt()
    {
      FSprite[] sprites = Draw(new Vector2(0f, -7f), 0f);
      // Each chunk of three is one row lying across the tail, so it shares one y and spreads its x
      // within about the widest radius, 10.
      foreach (FSprite[] row in sprites.Take(21).Chunk(3))
      {
        Assert.Single(row.Select(s => s.y).Distinct());
        Assert.True(row.Select(s => s.x).Distinct().Count() > 1);
        Assert.All(row, s => Assert.InRange(s.x, -10.5f, 10.5f));
        // The tail runs along (0, -1), and VecToDeg gives atan2(0, -1) = 180 degrees.
        Assert.All(row, s => Assert.Equal(180f, s.rotation, 3));
      }

      // Between frames a tail moving sideways still turns every row along it.
      PlayerGraphics graphics = Tail(new Vector2(0f, -7f));
      foreach (TailSegment segment in graphics.tail)
      {
        // Every lastPos sits 7 to the right of its pos, so at timeStacker 0.5 all segments shift
        // equally and the tail still points straight down.
        segment.lastPos = segment.pos + new Vector2(7f, 0f);
      }
      Assert.All(Draw(new PlayerGraphics.TailSpeckles(graphics, 0), 0.5f).Take(21), s => Assert.Equal(180f, s.rotation, 3));
    }

    [Fact]
    public void SpearSpeckleAndItsNeighboursGrowWithSpearProg()
    {
      FSprite[] sprites = Draw(new Vector2(0f, -7f), 0.5f);
      int[] neighbours = { 1 * 3 + 1, 3 * 3 + 1, 2 * 3 + 0, 2 * 3 + 2 };
      for (int i = 0; i < 21; i++)
      {
        // At spearProg 0.5, scaleY is expected to be 2 for the spear speckle, 1.5 for its four
        // neighbours and 1 for the rest.
        Assert.Equal(i == 2 * 3 + 1 ? 2f : neighbours.Contains(i) ? 1.5f : 1f, sprites[i].scaleY, 3);
      }
    }

    [Fact]
    public void MarkerSitsOnTheSpearSpeckleAndFlipsWhenItsPerpendicularPointsUp()
    {
      PlayerGraphics.TailSpeckles speckles = new PlayerGraphics.TailSpeckles(Tail(new Vector2(0f, -7f)), 0) { spearProg = 0.5f, spearType = 4 };
      FSprite[] sprites = Draw(speckles);
      FSprite marker = sprites[21];
      Assert.Equal((sprites[7].x, sprites[7].y), (marker.x, marker.y));
      Assert.Equal(-0.25f, marker.scaleY, 3);
      Assert.Equal("BioSpear2", marker.element.name);
      Assert.Equal(90f, marker.rotation, 3);
      // Laid to the right, the tail runs along (1, 0), whose perpendicular (0, 1) points up at
      // angle 0, so the flipped marker is expected at 180.
      Assert.Equal(180f, Draw(new Vector2(7f, 0f), 0.5f)[21].rotation, 3);
    }

    [Fact]
    public void CoopWinsOverCustomColoursWhichWinOverGreyAndTheTintedBodyColour()
    {
      PlayerGraphics.TailSpeckles speckles = new PlayerGraphics.TailSpeckles(Tail(new Vector2(0f, -7f)), 0);
      Player player = (Player)speckles.pGraphics.owner;
      player.playerState.playerNumber = 1;
      player.IsJollyPlayer = true;
      Color jolly = new Color(0.1f, 0.2f, 0.3f);
      Color custom = new Color(0.4f, 0.5f, 0.6f);
      try
      {
        ModManager.CoopAvailable = true;
        // Player 1 at colour index 2 picks jolly, and custom sits at index 2 of customColors, so
        // each colour source can be told apart by its value.
        PlayerGraphics.jollyColors = new[] { new Color[3], new[] { Color.white, Color.white, jolly } };
        PlayerGraphics.customColors = new List<Color> { Color.white, Color.white, custom };
        Assert.All(Draw(speckles), s => Assert.Equal(jolly, s.color));
        player.IsJollyPlayer = false;
        Assert.All(Draw(speckles), s => Assert.Equal(custom, s.color));
        PlayerGraphics.customColors = null;
        player.SlugCatClass = SlugcatStats.Name.Yellow;
        FSprite[] sprites = Draw(speckles);
        Assert.All(sprites.Take(21), s => Assert.Equal(Color.gray, s.color));
        Assert.Equal(Color.white, sprites[21].color);
        player.SlugCatClass = Spear;
        sprites = Draw(speckles);
        Color body = PlayerGraphics.SlugcatColor(Spear);
        // For Spear, red is tinted 14 percent toward white: 0.3 + 0.14 * 0.7 = 0.398.
        Assert.Equal(body.r + 0.14f * (1f - body.r), sprites[0].color.r, 3);
        Assert.Equal(Color.white, sprites[21].color);
      }
      finally
      {
        // These are reset in finally so that a failed assert does not leave co-op or custom
        // colours on for later tests.
        ModManager.CoopAvailable = false;
        PlayerGraphics.jollyColors = null;
        PlayerGraphics.customColors = null;
      }
    }

    [Fact]
    public void SpinePositionAtHalfTakesSegmentZero()
    {
      PlayerGraphics graphics = Tail(new Vector2(0f, -7f));
      // At 0.5 the spine sits on segment 0, at (0, -7), with its radius of 10.
      PlayerGraphics.PlayerSpineData spine = SpinePosition(0.5f, 1f, graphics);
      Assert.Equal((0f, -7f), (spine.pos.x, spine.pos.y));
      Assert.Equal(10f, spine.rad);
    }

    [Fact]
    public void ZeroDirectionFallsBackToSegmentTwoMinusSegmentOne()
    {
      PlayerGraphics graphics = Tail(new Vector2(0f, -7f));
      // With segment 0 placed on segment 2, the expected direction comes from segment 2 minus
      // segment 1: (0, -21) - (7, -21) = (-7, 0), which normalizes to (-1, 0) with perpendicular
      // (0, -1).
      graphics.tail[0].pos = graphics.tail[0].lastPos = graphics.tail[2].pos;
      graphics.tail[1].pos = graphics.tail[1].lastPos = new Vector2(7f, -21f);
      PlayerGraphics.PlayerSpineData spine = SpinePosition(0.5f, 1f, graphics);
      Assert.Equal((-1f, 0f), (spine.dir.x, spine.dir.y));
      Assert.Equal((0f, -1f), (spine.perp.x, spine.perp.y));
    }
  }
}
