// Stand-in for the game that loads the plugin, which can't be had here: only the members the
// plugin calls and the host needs to build a player and draw it, written from those calls.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Slugcat statistics; here only their names.
/// </summary>
public class SlugcatStats
{
  /// <summary>
  /// A slugcat's name; two names with the same value are equal.
  /// </summary>
  public class Name
  {
    public static readonly Name White = new Name("White");
    public static readonly Name Yellow = new Name("Yellow");

    public readonly string value;

    public Name(string value)
    {
      this.value = value;
    }

    public override bool Equals(object obj) => obj is Name other && other.value == value;

    public override int GetHashCode() => value.GetHashCode();

    public override string ToString() => value;

    public static bool operator ==(Name a, Name b) => a is null ? b is null : a.Equals(b);

    public static bool operator !=(Name a, Name b) => !(a == b);
  }
}

namespace MoreSlugcats
{
  /// <summary>
  /// Names that the game's expansion adds.
  /// </summary>
  public static class MoreSlugcatsEnums
  {
    public static class SlugcatStatsName
    {
      public static readonly SlugcatStats.Name Spear = new SlugcatStats.Name("Spear");
      public static readonly SlugcatStats.Name Slugpup = new SlugcatStats.Name("Slugpup");
    }
  }
}

/// <summary>
/// Game-wide mod settings.
/// </summary>
public static class ModManager
{
  public static bool CoopAvailable;
}

public class PhysicalObject
{
  public GraphicsModule graphicsModule;
}

public class PlayerState
{
  public int playerNumber;
}

/// <summary>
/// A player, drawn by its PlayerGraphics.
/// </summary>
public class Player : PhysicalObject
{
  public SlugcatStats.Name SlugCatClass;
  public PlayerState playerState = new PlayerState();
  public bool IsJollyPlayer;

  public Player(SlugcatStats.Name slugCatClass)
  {
    SlugCatClass = slugCatClass;
  }

  public Color ShortCutColor() => PlayerGraphics.SlugcatColor(SlugCatClass);

  /// <summary>
  /// Creates the player's PlayerGraphics when it has none.
  /// </summary>
  public void InitiateGraphicsModule()
  {
    if (graphicsModule == null)
    {
      graphicsModule = new PlayerGraphics(this);
    }
  }
}

public class GraphicsModule
{
  public PhysicalObject owner;
  public BodyPart[] bodyParts;

  public GraphicsModule(PhysicalObject ow)
  {
    owner = ow;
  }
}

public class BodyPart
{
  public Vector2 pos;
  public Vector2 lastPos;
}

/// <summary>
/// One segment of a tail, connected to the segment before it.
/// </summary>
public class TailSegment : BodyPart
{
  public TailSegment(GraphicsModule ow, float rad, float conRad, TailSegment connectedSegment, float surfaceFric, float airFriction, float affectPrevious, bool pullInPreviousPosition)
  {
    StretchedRad = rad;
  }

  public float StretchedRad { get; }
}

/// <summary>
/// Draws a player: a head and a stock tail of four narrowing segments.
/// </summary>
public class PlayerGraphics : GraphicsModule
{
  /// <summary>
  /// Co-op colours by player number and colour index, set by the host or a test.
  /// </summary>
  public static Color[][] jollyColors;

  /// <summary>
  /// Custom colours by index, set by the host or a test; they are enabled while set.
  /// </summary>
  public static List<Color> customColors;

  public TailSegment[] tail;

  public PlayerGraphics(PhysicalObject ow) : base(ow)
  {
    tail = new TailSegment[4];
    tail[0] = new TailSegment(this, 6f, 4f, null, 0.85f, 1f, 1f, true);
    tail[1] = new TailSegment(this, 4f, 7f, tail[0], 0.85f, 1f, 0.5f, true);
    tail[2] = new TailSegment(this, 2.5f, 7f, tail[1], 0.85f, 1f, 0.5f, true);
    tail[3] = new TailSegment(this, 1f, 7f, tail[2], 0.85f, 1f, 0.5f, true);
    List<BodyPart> parts = new List<BodyPart> { new BodyPart() };
    parts.AddRange(tail);
    bodyParts = parts.ToArray();
  }

  public SlugcatStats.Name CharacterForColor => (owner as Player).SlugCatClass;

  /// <summary>
  /// The fixed body colour of White, Yellow and Spear; white for any other name.
  /// </summary>
  public static Color SlugcatColor(SlugcatStats.Name i)
  {
    if (i == SlugcatStats.Name.Yellow)
    {
      return new Color(1f, 0.9f, 0.4f);
    }
    if (i == MoreSlugcats.MoreSlugcatsEnums.SlugcatStatsName.Spear)
    {
      return new Color(0.3f, 0.2f, 0.4f);
    }
    return Color.white;
  }

  public static Color JollyColor(int playerNumber, int colorIndex) => jollyColors[playerNumber][colorIndex];

  public static bool CustomColorsEnabled() => customColors != null;

  /// <summary>
  /// The custom colour at index, or white where the list has none.
  /// </summary>
  public static Color CustomColorSafety(int index) => index < customColors.Count ? customColors[index] : Color.white;

  public struct PlayerSpineData
  {
    public float s;
    public Vector2 pos;
    public Vector2 outerPos;
    public Vector2 dir;
    public Vector2 perp;
    public float depthRotation;
    public float rad;

    public PlayerSpineData(float s, Vector2 pos, Vector2 outerPos, Vector2 dir, Vector2 perp, float depthRotation, float rad)
    {
      this.s = s;
      this.pos = pos;
      this.outerPos = outerPos;
      this.dir = dir;
      this.perp = perp;
      this.depthRotation = depthRotation;
      this.rad = rad;
    }
  }

  /// <summary>
  /// The speckles drawn in rows and lines along the tail, with the spear marker sprite after them.
  /// </summary>
  public class TailSpeckles
  {
    public PlayerGraphics pGraphics;
    public int startSprite;
    public int rows = 7;
    public int lines = 3;
    public int spearRow = 2;
    public int spearLine = 1;
    public int spearType;
    public float spearProg;

    public TailSpeckles(PlayerGraphics pGraphics, int startSprite)
    {
      this.pGraphics = pGraphics;
      this.startSprite = startSprite;
    }

    /// <summary>
    /// Stock drawing; empty here, since the plugin's prefix replaces it.
    /// </summary>
    public void DrawSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos)
    {
    }
  }
}

public class RoomCamera
{
  /// <summary>
  /// The sprites that draw one object.
  /// </summary>
  public class SpriteLeaser
  {
    public FSprite[] sprites;
  }
}

public class FNode
{
  public float x;
  public float y;
  public float rotation;
  public float scaleX = 1f;
  public float scaleY = 1f;
}

public class FFacetElementNode : FNode
{
  public FAtlasElement element;
  public Color color = Color.white;
}

public class FSprite : FFacetElementNode
{
}

public class FAtlasElement
{
  public string name;
}

/// <summary>
/// Hands out atlas elements by name; the same name gives the same element.
/// </summary>
public class FAtlasManager
{
  readonly Dictionary<string, FAtlasElement> elements = new Dictionary<string, FAtlasElement>();

  public FAtlasElement GetElementWithName(string elementName)
  {
    if (!elements.TryGetValue(elementName, out FAtlasElement element))
    {
      element = new FAtlasElement { name = elementName };
      elements[elementName] = element;
    }
    return element;
  }
}

public static class Futile
{
  public static FAtlasManager atlasManager = new FAtlasManager();
}

namespace RWCustom
{
  /// <summary>
  /// The game's vector and mapping helpers.
  /// </summary>
  public static class Custom
  {
    /// <summary>
    /// The vector's angle in degrees: 0 points up, 90 points right.
    /// </summary>
    public static float VecToDeg(Vector2 v) => (float)(System.Math.Atan2(v.x, v.y) * 180.0 / System.Math.PI);

    /// <summary>
    /// val mapped from fromA..fromB onto toA..toB, clamped.
    /// </summary>
    public static float LerpMap(float val, float fromA, float fromB, float toA, float toB) => Mathf.Lerp(toA, toB, Mathf.InverseLerp(fromA, fromB, val));

    /// <summary>
    /// v normalized and turned a quarter turn, (-y, x).
    /// </summary>
    public static Vector2 PerpendicularVector(Vector2 v)
    {
      Vector2 n = v.normalized;
      return new Vector2(-n.y, n.x);
    }
  }
}
