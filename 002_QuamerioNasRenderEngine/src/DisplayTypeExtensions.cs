/*
 * Maps each DisplayType to the labels and rendering parameters the engine looks up per display:
 * display and header strings, whether it is radar, range units and how range is measured, frame
 * timer and anti-aliasing flags, and range limits. The text methods fall back to the uppercased
 * enum name for types they do not list. The internal parameter methods, MinRange and MaxRange
 * instead throw ApplicationException for any type other than Eram, Stars, TowerCab, Asdex and
 * SaabSaid. So Browser, though named in the text switches, throws in all of them.
 */
using System;

namespace Quamerio.Nas.Render.Engine;

public static class DisplayTypeExtensions
{
  public static string DisplayTypeName(this DisplayType type)
  {
    return type switch
    {
      DisplayType.TowerCab => "Tower Cab",
      DisplayType.Asdex => "ASDE-X",
      DisplayType.SaabSaid => "SAID (Saab)",
      DisplayType.Browser => "Browser",
      _ => type.ToString().ToUpper(),
    };
  }

  /// <summary>
  /// Only Eram and Stars count as radar; every other value, Browser included, is reported as
  /// non-radar by IsNonRadar.
  /// </summary>
  public static bool IsRadar(this DisplayType type) => type is DisplayType.Eram or DisplayType.Stars;

  public static bool IsNonRadar(this DisplayType type) => !type.IsRadar();

  /// <summary>
  /// Same as DisplayTypeName except that TowerCab reads as Cab; unlisted types give their
  /// uppercased name, for example Eram as ERAM.
  /// </summary>
  public static string HeaderText(this DisplayType type)
  {
    return type switch
    {
      DisplayType.TowerCab => "Cab",
      DisplayType.Asdex => "ASDE-X",
      DisplayType.SaabSaid => "SAID (Saab)",
      DisplayType.Browser => "Browser",
      _ => type.ToString().ToUpper(),
    };
  }

  /// <summary>
  /// ViewManager.FeetPerPixel reads Range in these units: nautical miles for Eram and Stars,
  /// hundreds of feet for the three other listed types.
  /// </summary>
  internal static RangeUnits GetRangeUnits(this DisplayType type)
  {
    return type switch
    {
      DisplayType.Eram => RangeUnits.NauticalMiles,
      DisplayType.Stars => RangeUnits.NauticalMiles,
      DisplayType.TowerCab => RangeUnits._100sFeet,
      DisplayType.Asdex => RangeUnits._100sFeet,
      DisplayType.SaabSaid => RangeUnits._100sFeet,
      _ => throw new ApplicationException($"Unsupported display type: {type}"),
    };
  }

  /// <summary>
  /// CenterToClosestEdge makes the range span half the smaller screen side, while FullHorizontal
  /// makes it span the whole width; ViewManager.FeetPerPixel applies this choice.
  /// </summary>
  internal static RangeMeasurement GetRangeMeasurement(this DisplayType type)
  {
    return type switch
    {
      DisplayType.Eram => RangeMeasurement.CenterToClosestEdge,
      DisplayType.Stars => RangeMeasurement.CenterToClosestEdge,
      DisplayType.Asdex => RangeMeasurement.FullHorizontal,
      DisplayType.SaabSaid => RangeMeasurement.FullHorizontal,
      DisplayType.TowerCab => RangeMeasurement.CenterToClosestEdge,
      _ => throw new ApplicationException($"Unsupported display type: {type}"),
    };
  }

  internal static bool UsesFrameTimer(this DisplayType type)
  {
    return type switch
    {
      DisplayType.Eram => true,
      DisplayType.Stars => true,
      DisplayType.TowerCab => true,
      DisplayType.Asdex => true,
      DisplayType.SaabSaid => true,
      _ => throw new ApplicationException($"Unsupported display type: {type}"),
    };
  }

  internal static bool EnableAntiAliasing(this DisplayType type)
  {
    return type switch
    {
      DisplayType.Eram => false,
      DisplayType.Stars => false,
      DisplayType.TowerCab => true,
      DisplayType.Asdex => false,
      DisplayType.SaabSaid => false,
      _ => throw new ApplicationException($"Unsupported display type: {type}"),
    };
  }

  public static double MinRange(this DisplayType type)
  {
    return type switch
    {
      DisplayType.Eram => 0.25,
      DisplayType.Stars => 0.125,
      DisplayType.TowerCab => 3.0,
      DisplayType.Asdex => 3.0,
      DisplayType.SaabSaid => 3.0,
      _ => throw new ApplicationException($"Unsupported display type: {type}"),
    };
  }

  public static double MaxRange(this DisplayType type)
  {
    return type switch
    {
      DisplayType.Eram => 1300,
      DisplayType.Stars => 256,
      DisplayType.TowerCab => 1500,
      DisplayType.Asdex => 600,
      DisplayType.SaabSaid => 6076,
      _ => throw new ApplicationException($"Unsupported display type: {type}"),
    };
  }
}
