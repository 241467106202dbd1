/*
 * Reshapes one slugcat's tail and redraws its tail speckles. When a player's graphics module is
 * built, the postfix swaps the stock tail for a six-segment chain and puts it in bodyParts so it
 * is moved with the rest of the body. Each draw, the speckle prefix replaces the game's own
 * drawing: for every row it samples a point on the new tail through SpinePosition, spreads that
 * row's speckles across the tail's width, colours them and places the spear marker sprite.
 * SpinePosition indexes pg.tail from its end (Length - 4, Length - 5), so its results depend on
 * the tail length the postfix sets.
 */
using System.Collections.Generic;
using System.Linq;
using HarmonyLib;
using MoreSlugcats;
using RWCustom;
using UnityEngine;

namespace ThiccMasterPlugin
{
  class PlayerGraphicsPatch
  {
    [HarmonyPatch(typeof(Player), nameof(Player.InitiateGraphicsModule))]
    public static class Player_InitiateGraphicsModule
    {
      /// <summary>
      /// Runs after the game builds the graphics module; only Spear-class players get the new tail,
      /// and a module that isn't PlayerGraphics is left untouched.
      /// </summary>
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

            // Each segment is chained to the one before it, and the second constructor argument
            // tapers 10, 8, 6, 4, 2, 1 toward the tip.
            pGraphics.tail = new TailSegment[6];
            pGraphics.tail[0] = new TailSegment(pGraphics, 10f, 4f, null, 0.85f, 1f, 1f, true); // tail 0-1 including attachments 
            pGraphics.tail[1] = new TailSegment(pGraphics, 8f, 7f, pGraphics.tail[0], 0.85f, 1f, 0.5f, true); // tail 1-2
            pGraphics.tail[2] = new TailSegment(pGraphics, 6f, 7f, pGraphics.tail[1], 0.85f, 1f, 0.5f, true); // tail 2-3
            pGraphics.tail[3] = new TailSegment(pGraphics, 4f, 7f, pGraphics.tail[2], 0.85f, 1f, 0.5f, true); // tail 3-4
            pGraphics.tail[4] = new TailSegment(pGraphics, 2f, 7f, pGraphics.tail[3], 0.85f, 1f, 0.5f, true); // tail 4-5
            pGraphics.tail[5] = new TailSegment(pGraphics, 1f, 7f, pGraphics.tail[4], 0.85f, 1f, 0.5f, true); // tail 5-6

            // Bodyparts are updated before moving the tail. Add custom tail to bodyparts
            List<BodyPart> parts = pGraphics.bodyParts.ToList();
            // RemoveAll keeps the other body parts in their order and drops every stock tail
            // segment; the new segments are then appended at the end.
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
        // Sprites form a rows-by-lines grid: speckle (i, j) lives at startSprite + i * lines + j.
        for (int i = 0; i < __instance.rows; i++)
        {
          // rowFraction runs from 0 on the first row to 1 on the last, so s runs from 0.4 to 0.95;
          // with one row Unity's InverseLerp returns 0, giving s = 0.4.
          float rowFraction = Mathf.InverseLerp(0f, __instance.rows - 1, i);
          float s = Mathf.Lerp(0.4f, 0.95f, Mathf.Pow(rowFraction, 0.8f));
          PlayerGraphics.PlayerSpineData playerSpineData = SpinePosition(s, timeStacker, __instance.pGraphics);
          Player player = __instance.pGraphics.owner as Player;
          Color bodyColor = player.SlugCatClass == MoreSlugcatsEnums.SlugcatStatsName.Slugpup ? player.ShortCutColor() : PlayerGraphics.SlugcatColor(__instance.pGraphics.CharacterForColor);
          float rowPaleness = 0.8f * Mathf.Pow(rowFraction, 0.5f);
          float spearPaleness = (0.8f - rowPaleness) * __instance.spearProg;
          // The blend factor is 0.2 + rowPaleness + (0.8 - rowPaleness) * spearProg: row 0 with no
          // spear gives 0.2, the last row gives 1, and spearProg = 1 gives 1 on every row.
          Color speckleColor = Color.Lerp(bodyColor, Color.Lerp(Color.white, bodyColor, 0.3f), 0.2f + rowPaleness + spearPaleness);
          for (int j = 0; j < __instance.lines; j++)
          {
            // Even rows are shifted by half a step. With lines = 3, row 0, j = 2: 2.5 / 2 = 1.25,
            // mapped to 1.5, then wrapped to -0.5.
            float across = j + ((i % 2 == 0) ? 0.5f : 0f);
            across /= __instance.lines - 1f;
            across = -1f + 2f * across;
            if (across < -1f)
            {
              across += 2f;
            }
            else if (across > 1f)
            {
              across -= 2f;
            }
            // The 0.8 power pushes speckles outward while keeping the side: -0.5 becomes about
            // -0.574.
            across = Mathf.Sign(across) * Mathf.Pow(Mathf.Abs(across), 0.8f);
            Vector2 speckPos = playerSpineData.pos + playerSpineData.perp * (playerSpineData.rad + 0.5f) * across;
            sLeaser.sprites[__instance.startSprite + i * __instance.lines + j].x = speckPos.x - camPos.x;
            sLeaser.sprites[__instance.startSprite + i * __instance.lines + j].y = speckPos.y - camPos.y;
            sLeaser.sprites[__instance.startSprite + i * __instance.lines + j].color = new Color(1, 0, 0);
            sLeaser.sprites[__instance.startSprite + i * __instance.lines + j].rotation = Custom.VecToDeg(playerSpineData.dir);
            // Speckles narrow toward the tail's edge: |across| = 0.7 gives scaleX 0.5, and 1 gives
            // 0.
            sLeaser.sprites[__instance.startSprite + i * __instance.lines + j].scaleX = Custom.LerpMap(Mathf.Abs(across), 0.4f, 1f, 1f, 0f);
            sLeaser.sprites[__instance.startSprite + i * __instance.lines + j].scaleY = 1f;
            if (__instance.spearProg > 0f)
            {
              // The speckle at the spear position grows by 1 + 2 * spearProg (spearProg 0.5
              // doubles it); its four direct neighbours grow by 1 + spearProg.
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
            // Colour is chosen in priority order: co-op player colour, then custom colours, then
            // gray for White and Yellow, then the computed speckleColor.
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
              sLeaser.sprites[__instance.startSprite + i * __instance.lines + j].color = speckleColor;
            }
            // The marker sprite sits just after the grid, at startSprite + lines * rows, and
            // follows the spear speckle's position.
            if (i == __instance.spearRow && j == __instance.spearLine)
            {
              sLeaser.sprites[__instance.startSprite + __instance.lines * __instance.rows].x = speckPos.x - camPos.x;
              sLeaser.sprites[__instance.startSprite + __instance.lines * __instance.rows].y = speckPos.y - camPos.y;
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
              Vector2 markerDir = Custom.PerpendicularVector(playerSpineData.dir);
              // Flipping the perpendicular when its normalized y exceeds 0.35 keeps the marker
              // from pointing far upward.
              if (markerDir.normalized.y > 0.35f)
              {
                markerDir.y *= -1f;
                markerDir.x *= -1f;
              }
              sLeaser.sprites[__instance.startSprite + __instance.lines * __instance.rows].rotation = Custom.VecToDeg(markerDir);
              // The negative scaleY mirrors the sprite vertically and grows with spearProg; at
              // spearProg 0 the marker has zero height.
              sLeaser.sprites[__instance.startSprite + __instance.lines * __instance.rows].scaleY = -__instance.spearProg * 0.5f;
              // For a non-negative spearType this picks element 1, 2 or 3, e.g. spearType 4 gives
              // "BioSpear2".
              sLeaser.sprites[__instance.startSprite + __instance.lines * __instance.rows].element = Futile.atlasManager.GetElementWithName("BioSpear" + (__instance.spearType % 3 + 1).ToString());
            }
          }
        }
        // Returning false makes Harmony skip the game's DrawSprites.
        return false;
      }

      /// <summary>
      /// Builds spine data for fraction s along the tail, blending each segment's lastPos and pos
      /// by timeStacker for smooth motion between physics steps.
      /// </summary>
      public static PlayerGraphics.PlayerSpineData SpinePosition(float s, float timeStacker, PlayerGraphics pg)
      {
        // InverseLerp over 0 to 1 clamps s into that range.
        float clampedS = Mathf.InverseLerp(0f, 1f, s);
        // With six segments, s from 0.4 to 0.95 gives 6*s-4 between -1.6 and 1.7, so nearIndex
        // is clamped at 0 and reaches at most 1.
        int nearIndex = Mathf.FloorToInt(clampedS * pg.tail.Length - 4f);
        // Both speckle endpoints sit in the first three segments: farIndex is 2 for six segments,
        // so the sampled stretch runs from segment 0 or 1 to segment 2.
        int farIndex = pg.tail.Length - 4;
        if (nearIndex < 0)
        {
          nearIndex = 0;
        }
        Vector2 nearPos = Vector2.Lerp(pg.tail[nearIndex].lastPos, pg.tail[nearIndex].pos, timeStacker);
        float nearRad = pg.tail[nearIndex].StretchedRad;
        // Min(farIndex + 1, Length - 4) equals farIndex, so beyondPos equals farPos and the
        // direction Lerp below scales farPos - nearPos by 1 - blend without turning it.
        Vector2 beyondPos = Vector2.Lerp(pg.tail[System.Math.Min(farIndex + 1, pg.tail.Length - 4)].lastPos, pg.tail[System.Math.Min(farIndex + 1, pg.tail.Length - 4)].pos, timeStacker);
        Vector2 farPos = Vector2.Lerp(pg.tail[farIndex].lastPos, pg.tail[farIndex].pos, timeStacker);
        float farRad = pg.tail[farIndex].StretchedRad;
        // Blend factor across the span. For s = 0.5, 6*0.5-3 = 0 sits below nearIndex+1 = 1, so
        // blend clamps to 0 and the speckle takes segment 0's position and radius.
        float blend = Mathf.InverseLerp(nearIndex + 1, farIndex + 1, clampedS * pg.tail.Length - 3f);
        Vector2 dir = Vector2.Lerp(farPos - nearPos, beyondPos - farPos, blend).normalized;
        // A zero vector appears when the sampled segments overlap or blend reaches 1; the fallback
        // uses segments Length - 4 and Length - 5 (2 and 1 for six segments).
        if (dir.x == 0f && dir.y == 0f)
        {
          dir = (pg.tail[pg.tail.Length - 4].pos - pg.tail[pg.tail.Length - 5].pos).normalized;
        }
        Vector2 perp = Custom.PerpendicularVector(dir);
        // For s = 0.95: 5.7 - 4 floors to nearIndex 1, blend = InverseLerp(2, 3, 2.7) = 0.7, so
        // rad is 30% segment 1 and 70% segment 2.
        float rad = Mathf.Lerp(nearRad, farRad, blend);
        float depthRotation = 0f;
        // depthRotation is always 0 here, so this line yields 0 and outerPos equals the blended
        // spine position.
        depthRotation = Mathf.Pow(Mathf.Abs(depthRotation), Mathf.Lerp(1.2f, 0.3f, Mathf.Pow(s, 0.5f))) * Mathf.Sign(depthRotation);
        Vector2 outerPos = Vector2.Lerp(nearPos, farPos, blend) + perp * depthRotation * rad;
        return new PlayerGraphics.PlayerSpineData(s, Vector2.Lerp(nearPos, farPos, blend), outerPos, dir, perp, depthRotation, rad);
      }
    }
  }
}
