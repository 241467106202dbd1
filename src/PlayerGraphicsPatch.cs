using System.Collections.Generic;
using System.Linq;
using HarmonyLib;
using MoreSlugcats;
using RWCustom;
using UnityEngine;

namespace ThiccMasterPlugin
{
  /// <summary>
  /// Harmony patches that give the Spear character a six-segment tail and redraw its tail speckles
  /// and spear marker along that tail.
  /// </summary>
  class PlayerGraphicsPatch
  {
    [HarmonyPatch(typeof(Player), nameof(Player.InitiateGraphicsModule))]
    public static class Player_InitiateGraphicsModule
    {
      static void Postfix(Player __instance)
      {
        if (__instance.SlugCatClass == MoreSlugcatsEnums.SlugcatStatsName.Spear)
        {
          if (__instance.SlugCatClass != MoreSlugcatsEnums.SlugcatStatsName.Slugpup)
          {
            if (__instance.graphicsModule is not PlayerGraphics pGraphics)
            {
              return;
            }

            // Replaces the tail after the graphics module is built; six segments narrowing in
            // radius from 10 to 1.
            pGraphics.tail = new TailSegment[6];
            pGraphics.tail[0] = new TailSegment(pGraphics, 10f, 4f, null, 0.85f, 1f, 1f, true); // tail 0-1 including attachments 
            pGraphics.tail[1] = new TailSegment(pGraphics, 8f, 7f, pGraphics.tail[0], 0.85f, 1f, 0.5f, true); // tail 1-2
            pGraphics.tail[2] = new TailSegment(pGraphics, 6f, 7f, pGraphics.tail[1], 0.85f, 1f, 0.5f, true); // tail 2-3
            pGraphics.tail[3] = new TailSegment(pGraphics, 4f, 7f, pGraphics.tail[2], 0.85f, 1f, 0.5f, true); // tail 3-4
            pGraphics.tail[4] = new TailSegment(pGraphics, 2f, 7f, pGraphics.tail[3], 0.85f, 1f, 0.5f, true); // tail 4-5
            pGraphics.tail[5] = new TailSegment(pGraphics, 1f, 7f, pGraphics.tail[4], 0.85f, 1f, 0.5f, true); // tail 5-6

            // Bodyparts are updated before moving the tail. Add custom tail to bodyparts
            List<BodyPart> parts = pGraphics.bodyParts.ToList();
            // Old tail segments must go, or they would stay in bodyParts and keep being updated
            // alongside the new tail.
            parts.RemoveAll(x => x is TailSegment); // remove default tail
            parts.AddRange(pGraphics.tail);
            pGraphics.bodyParts = parts.ToArray();
          }
        }
      }
    }

    [HarmonyPatch(typeof(PlayerGraphics.TailSpeckles), nameof(PlayerGraphics.TailSpeckles.DrawSprites))]
    public static class PlayerGraphics_TailSpeckles_DrawSprites
    {
      /// <summary>
      /// Returning false replaces the stock speckle drawing, so this prefix must position, scale,
      /// colour and rotate every speckle and the spear sprite itself.
      /// </summary>
      static bool Prefix(RoomCamera.SpriteLeaser sLeaser, float timeStacker, Vector2 camPos, PlayerGraphics.TailSpeckles __instance)
      {
        for (int i = 0; i < __instance.rows; i++)
        {
          // Row fraction from 0 to 1; s then maps it to 0.4 to 0.95. With a single row this
          // divides zero by zero.
          float num = Mathf.InverseLerp(0f, __instance.rows - 1, i);
          float s = Mathf.Lerp(0.4f, 0.95f, Mathf.Pow(num, 0.8f));
          PlayerGraphics.PlayerSpineData playerSpineData = SpinePosition(s, timeStacker, __instance.pGraphics);
          Player player = __instance.pGraphics.owner as Player;
          Color color = player.SlugCatClass == MoreSlugcatsEnums.SlugcatStatsName.Slugpup ? player.ShortCutColor() : PlayerGraphics.SlugcatColor(__instance.pGraphics.CharacterForColor);
          float num2 = 0.8f * Mathf.Pow(num, 0.5f);
          float num3 = (0.8f - num2) * __instance.spearProg;
          Color a = Color.Lerp(color, Color.Lerp(Color.white, color, 0.3f), 0.2f + num2 + num3);
          for (int j = 0; j < __instance.lines; j++)
          {
            // Odd and even rows are offset by half a line so speckles stagger, and values pushed
            // past the edge wrap back into -1 to 1.
            float num4 = j + ((i % 2 == 0) ? 0.5f : 0f);
            num4 /= __instance.lines - 1f;
            num4 = -1f + 2f * num4;
            if (num4 < -1f)
            {
              num4 += 2f;
            }
            else if (num4 > 1f)
            {
              num4 -= 2f;
            }
            num4 = Mathf.Sign(num4) * Mathf.Pow(Mathf.Abs(num4), 0.8f);
            Vector2 vector = playerSpineData.pos + playerSpineData.perp * (playerSpineData.rad + 0.5f) * num4;
            // Speckle sprites are stored row by row starting at startSprite; the spear marker is
            // the one sprite right after all rows*lines speckles.
            sLeaser.sprites[__instance.startSprite + i * __instance.lines + j].x = vector.x - camPos.x;
            sLeaser.sprites[__instance.startSprite + i * __instance.lines + j].y = vector.y - camPos.y;
            // This placeholder red is always replaced by one of the colour branches below.
            sLeaser.sprites[__instance.startSprite + i * __instance.lines + j].color = new Color(1, 0, 0);
            sLeaser.sprites[__instance.startSprite + i * __instance.lines + j].rotation = Custom.VecToDeg(playerSpineData.dir);
            sLeaser.sprites[__instance.startSprite + i * __instance.lines + j].scaleX = Custom.LerpMap(Mathf.Abs(num4), 0.4f, 1f, 1f, 0f);
            sLeaser.sprites[__instance.startSprite + i * __instance.lines + j].scaleY = 1f;
            if (__instance.spearProg > 0f)
            {
              if (i == __instance.spearRow && j == __instance.spearLine)
              {
                sLeaser.sprites[__instance.startSprite + i * __instance.lines + j].scaleX *= 1f + __instance.spearProg * 2f;
                sLeaser.sprites[__instance.startSprite + i * __instance.lines + j].scaleY *= 1f + __instance.spearProg * 2f;
              }
              else if (i == __instance.spearRow + 1 && j == __instance.spearLine || (i == __instance.spearRow - 1 && j == __instance.spearLine) || (i == __instance.spearRow && j == __instance.spearLine + 1) || (i == __instance.spearRow && j == __instance.spearLine - 1))
              {
                sLeaser.sprites[__instance.startSprite + i * __instance.lines + j].scaleX *= 1f + __instance.spearProg;
                sLeaser.sprites[__instance.startSprite + i * __instance.lines + j].scaleY *= 1f + __instance.spearProg;
              }
            }
            // Co-op colour wins over custom colours, which win over the fixed gray for White and
            // Yellow; otherwise the body-tinted colour is used.
            if (ModManager.CoopAvailable && player.IsJollyPlayer)
            {
              sLeaser.sprites[__instance.startSprite + i * __instance.lines + j].color = PlayerGraphics.JollyColor(player.playerState.playerNumber, 2);
            }
            else if (PlayerGraphics.CustomColorsEnabled())
            {
              sLeaser.sprites[__instance.startSprite + i * __instance.lines + j].color = PlayerGraphics.CustomColorSafety(2);
            }
            else if (__instance.pGraphics.CharacterForColor == SlugcatStats.Name.White || __instance.pGraphics.CharacterForColor == SlugcatStats.Name.Yellow)
            {
              sLeaser.sprites[__instance.startSprite + i * __instance.lines + j].color = Color.gray;
            }
            else
            {
              sLeaser.sprites[__instance.startSprite + i * __instance.lines + j].color = a;
            }
            if (i == __instance.spearRow && j == __instance.spearLine)
            {
              sLeaser.sprites[__instance.startSprite + __instance.lines * __instance.rows].x = vector.x - camPos.x;
              sLeaser.sprites[__instance.startSprite + __instance.lines * __instance.rows].y = vector.y - camPos.y;
              if (ModManager.CoopAvailable && player.IsJollyPlayer)
              {
                sLeaser.sprites[__instance.startSprite + __instance.lines * __instance.rows].color = PlayerGraphics.JollyColor(player.playerState.playerNumber, 2);
              }
              else if (PlayerGraphics.CustomColorsEnabled())
              {
                sLeaser.sprites[__instance.startSprite + __instance.lines * __instance.rows].color = PlayerGraphics.CustomColorSafety(2);
              }
              else
              {
                sLeaser.sprites[__instance.startSprite + __instance.lines * __instance.rows].color = Color.white;
              }
              Vector2 a2 = Custom.PerpendicularVector(playerSpineData.dir);
              // Flips the marker when its perpendicular points too far upward, keeping it pointing
              // downward.
              if (a2.normalized.y > 0.35f)
              {
                a2.y *= -1f;
                a2.x *= -1f;
              }
              sLeaser.sprites[__instance.startSprite + __instance.lines * __instance.rows].rotation = Custom.VecToDeg(a2);
              sLeaser.sprites[__instance.startSprite + __instance.lines * __instance.rows].scaleY = -__instance.spearProg * 0.5f;
              sLeaser.sprites[__instance.startSprite + __instance.lines * __instance.rows].element = Futile.atlasManager.GetElementWithName("BioSpear" + (__instance.spearType % 3 + 1).ToString());
            }
          }
        }
        return false;
      }

      /// <summary>
      /// Samples a position, direction, perpendicular and radius on the tail at fraction s, using
      /// only its first three segments; assumes at least five segments, or the index arithmetic
      /// goes out of range.
      /// </summary>
      public static PlayerGraphics.PlayerSpineData SpinePosition(float s, float timeStacker, PlayerGraphics pg)
      {
        float num = Mathf.InverseLerp(0f, 1f, s);
        // With six segments, s from 0.4 to 0.95 gives 6*s-4 between -1.6 and 1.7, so num2 is
        // clamped at 0 and reaches at most 1.
        int num2 = Mathf.FloorToInt(num * pg.tail.Length - 4f);
        // Both speckle endpoints sit in the first three segments: num3 is 2 for six segments, so
        // the sampled stretch runs from segment 0 or 1 to segment 2.
        int num3 = pg.tail.Length - 4;
        if (num2 < 0)
        {
          num2 = 0;
        }
        Vector2 a = Vector2.Lerp(pg.tail[num2].lastPos, pg.tail[num2].pos, timeStacker);
        float stretchedRad = pg.tail[num2].StretchedRad;
        Vector2 a2 = Vector2.Lerp(pg.tail[System.Math.Min(num3 + 1, pg.tail.Length - 4)].lastPos, pg.tail[System.Math.Min(num3 + 1, pg.tail.Length - 4)].pos, timeStacker);
        Vector2 b = Vector2.Lerp(pg.tail[num3].lastPos, pg.tail[num3].pos, timeStacker);
        float stretchedRad2 = pg.tail[num3].StretchedRad;
        // Blend factor across the span. For s = 0.5, 6*0.5-3 = 0 sits below num2+1 = 1, so num4
        // clamps to 0 and the speckle takes segment 0's position and radius.
        float num4 = Mathf.InverseLerp(num2 + 1, num3 + 1, num * pg.tail.Length - 3f);
        Vector2 normalized = Vector2.Lerp(b - a, a2 - b, num4).normalized;
        // A zero direction would give a zero perpendicular and collapse every speckle in the row
        // onto one point, so the direction falls back to segment 2 minus segment 1.
        if (normalized.x == 0f && normalized.y == 0f)
        {
          normalized = (pg.tail[pg.tail.Length - 4].pos - pg.tail[pg.tail.Length - 5].pos).normalized;
        }
        Vector2 normalized2 = Custom.PerpendicularVector(normalized);
        float t = Mathf.Lerp(stretchedRad, stretchedRad2, num4);
        float num5 = 0f;
        // num5 is always 0 here, so this line yields 0 and a3 equals the blended spine position.
        num5 = Mathf.Pow(Mathf.Abs(num5), Mathf.Lerp(1.2f, 0.3f, Mathf.Pow(s, 0.5f))) * Mathf.Sign(num5);
        Vector2 a3 = Vector2.Lerp(a, b, num4) + normalized2 * num5 * t;
        return new PlayerGraphics.PlayerSpineData(s, Vector2.Lerp(a, b, num4), a3, normalized, normalized2, num5, t);
      }
    }
  }
}
