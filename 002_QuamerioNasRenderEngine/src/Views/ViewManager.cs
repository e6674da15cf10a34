/*
 * Keeps the map view state (pixel size, render scale, geographic center, range and rotation) and
 * derives the projection and model matrices for screen-space and world-space drawing. Setters
 * ignore a value equal to the current one. Size, scale, center and range changes rebuild
 * everything through Reproject, which also resets the GL viewport, while a rotation change only
 * rebuilds the world model matrix. World coordinates are degrees relative to WorldOffset, and each
 * model-matrix rebuild bumps WorldViewModelVersion. PointToGeoPoint and GeoPointToPoint apply and
 * invert the same matrices to convert between pixels and geographic points.
 */
using System;
using Quamerio.Nas.Common;
using OpenTK.Graphics.OpenGL;
using System.Drawing;
using System.Numerics;

namespace Quamerio.Nas.Render.Engine.Views;

internal class ViewManager
{
  internal Size Size
  {
    get => mSize;
    set
    {
      if (mSize == value)
      {
        return;
      }

      mSize = value;
      Reproject();
    }
  }

  internal double Scale
  {
    get => mScale;
    set
    {
      if (mScale.DEquals(value))
      {
        return;
      }

      mScale = value;
      Reproject();
    }
  }

  /// <summary>
  /// These are the scaled render dimensions.
  /// </summary>
  internal Size RenderSize => new((int)(mSize.Width * mScale), (int)(mSize.Height * mScale));

  internal GeoPoint Center
  {
    get => mCenter;
    set
    {
      if (mCenter == value)
      {
        return;
      }

      mCenter = value;
      Reproject();
    }
  }

  internal double Range
  {
    get => mRange;
    set
    {
      if (mRange.DEquals(value))
      {
        return;
      }

      mRange = value;
      Reproject();
    }
  }

  internal double Rotation
  {
    get => mRotation;
    set
    {
      if (mRotation.DEquals(value))
      {
        return;
      }

      mRotation = value;
      RebuildWorldModelMatrix();
    }
  }

  /// <summary>
  /// Fixed at the construction center and never moved, so coordinates stay relative to one origin
  /// even after Center changes, and subtracting it keeps float values near zero.
  /// </summary>
  internal Vector2 WorldOffset { get; }

  /// <summary>
  /// Also taken once from the construction center; the world model matrix uses it to scale
  /// longitude on the X axis.
  /// </summary>
  internal double LongitudeScaleFactor { get; }

  internal Matrix4x4 WorldViewProjectionMatrix { get; private set; }

  internal Matrix4x4 ScreenViewProjectionMatrix { get; private set; }

  internal Matrix4x4 ScreenViewModelMatrix { get; } = Matrix4x4.Identity;

  internal Matrix4x4 WorldViewModelMatrix { get; private set; }

  internal Matrix4x4 MainScreenViewModelMatrix { get; private set; }

  /// <summary>
  /// Being a ushort, it wraps to zero after 65535 rebuilds.
  /// </summary>
  internal ushort WorldViewModelVersion { get; private set; }

  internal ViewManager(Size size, IEngineSettings engineSettings, double scale = 1.0, Size? mainScreenSize = null)
  {
    // Center must be set. Reproject at the end calls GL.Viewport, so construction itself issues a
    // GL call.
    ArgumentNullException.ThrowIfNull(engineSettings.Center);

    mSize = size;
    mScale = scale;
    mMaxDepth = engineSettings.MaxDepth;
    mCenter = engineSettings.Center;
    mRange = engineSettings.Range;
    mRotation = engineSettings.Rotation;
    mDisplayType = engineSettings.DisplayType;

    LongitudeScaleFactor = GeoCalc.LongitudeScalingFactor(mCenter);
    WorldOffset = new((float)mCenter.Lon, (float)mCenter.Lat);

    MainScreenViewModelMatrix = Matrix4x4.Identity;
    mMainScreenSize = mainScreenSize;

    Reproject();
  }

  private readonly double mMaxDepth;
  private readonly DisplayType mDisplayType;

  private Size mSize;
  private GeoPoint mCenter;
  private double mRange;
  private double mRotation;
  private double mScale;
  private Size? mMainScreenSize;

  private void Reproject()
  {
    // Pixel-space projection with the origin at the top left and Y growing downward, spanning the
    // unscaled size (for example 800 by 600) and depth 0 to MaxDepth.
    ScreenViewProjectionMatrix = Matrix4x4.CreateOrthographicOffCenter(0.0f,
                                                                       RenderSize.Width / (float)mScale,
                                                                       RenderSize.Height / (float)mScale,
                                                                       0.0f,
                                                                       0.0f,
                                                                       (float)mMaxDepth);

    // Holds the degrees covered by one render pixel, computed as FeetPerPixel converted through
    // GeoCalc.FeetToDegrees.
    var feetPerDegree = GeoCalc.FeetToDegrees(FeetPerPixel());

    var centerOffset = new PointF((float)Center.Lon - WorldOffset.X, (float)Center.Lat - WorldOffset.Y);
    var left = centerOffset.X - ((RenderSize.Width / 2.0) * feetPerDegree);
    var right = centerOffset.X + ((RenderSize.Width / 2.0) * feetPerDegree);
    var bottom = centerOffset.Y - ((RenderSize.Height / 2.0) * feetPerDegree);
    var top = centerOffset.Y + ((RenderSize.Height / 2.0) * feetPerDegree);

    // Only the span survives, because the world box is rebuilt symmetric around zero and the model
    // matrix already moves Center to the origin. For example, 800 by 600 render pixels at 0.001
    // degrees each with scale 1 give X from -0.4 to 0.4 and Y from -0.3 to 0.3.
    var xScale = (right - left) / mScale;
    var yScale = (top - bottom) / mScale;
    var orthoLeft = 0.0 - (xScale / 2.0);
    var orthoRight = xScale / 2.0;
    var orthoBottom = 0.0 - (yScale / 2.0);
    var orthoTop = yScale / 2.0;

    WorldViewProjectionMatrix = Matrix4x4.CreateOrthographicOffCenter((float)orthoLeft,
                                                                      (float)orthoRight,
                                                                      (float)orthoBottom,
                                                                      (float)orthoTop,
                                                                      0.0f,
                                                                      100.0f);

    RebuildWorldModelMatrix();

    GL.Viewport(0, 0, RenderSize.Width, RenderSize.Height);
  }

  internal void SetMainScreen(Size size, Vector2 offset)
  {
    // Later range-to-pixel conversions use this size instead of the view's own size, and the
    // offset becomes a translation in MainScreenViewModelMatrix.
    mMainScreenSize = size;
    MainScreenViewModelMatrix = Matrix4x4.CreateTranslation(new Vector3(offset, 0));

    Reproject();
  }

  private void RebuildWorldModelMatrix()
  {
    // With System.Numerics row vectors, the product applies the translation first, then the
    // longitude scale, then the rotation about Z.
    var transform = Matrix4x4.CreateTranslation(-((float)Center.Lon - WorldOffset.X), -((float)Center.Lat - WorldOffset.Y), 0.0f);
    var rotate = Matrix4x4.CreateRotationZ((float)GeoCalc.DegreesToRadians(Rotation));
    var scale = Matrix4x4.CreateScale((float)LongitudeScaleFactor, 1.0f, 1.0f);
    WorldViewModelMatrix = transform * scale * rotate;

    // Bump up the version so that the render lines can pick it up.
    WorldViewModelVersion++;
  }

  internal GeoPoint PointToGeoPoint(Point point)
  {
    // Maps the pixel to normalized device coordinates over the unscaled Size, with the top left at
    // (-1, 1). The middle pixel (400, 300) of an 800 by 600 view gives (0, 0), which inverts back
    // to Center.
    var clipPoint = new Vector4((2.0f * point.X / Size.Width) - 1.0f, 1.0f - (2.0f * point.Y / Size.Height), 0.0f, 1.0f);

    Matrix4x4 inverse;
    Matrix4x4.Invert(WorldViewModelMatrix * WorldViewProjectionMatrix, out inverse);

    var worldPoint = Vector4.Transform(clipPoint, inverse);
    return new GeoPoint(worldPoint.Y + WorldOffset.Y, worldPoint.X + WorldOffset.X);
  }

  internal Point GeoPointToPoint(GeoPoint geoPoint)
  {
    var p = new Vector4((float)geoPoint.Lon - WorldOffset.X, (float)geoPoint.Lat - WorldOffset.Y, 0, 1);
    var clipPoint = Vector4.Transform(p, WorldViewModelMatrix * WorldViewProjectionMatrix);

    // Reverses the clip mapping used by PointToGeoPoint and truncates the result to whole pixels.
    var x = (1.0f + clipPoint.X) / 2.0f * Size.Width;
    var y = (1.0f - clipPoint.Y) / 2.0f * Size.Height;

    return new Point((int)x, (int)y);
  }

  internal int FeetToPixels(double feet)
  {
    // Rounds up, so 250 feet at 100 feet per pixel takes 3 pixels.
    return (int)Math.Ceiling(feet / FeetPerPixel());
  }

  private double FeetPerPixel()
  {
    var rangeMeasurement = mDisplayType.GetRangeMeasurement();
    var unit = mDisplayType.GetRangeUnits();

    // A main screen size, when one was supplied, takes precedence over this view's own render
    // size; either is divided by the render scale.
    var pixels = (mMainScreenSize?.Width ?? RenderSize.Width) / mScale;
    var height = (mMainScreenSize?.Height ?? RenderSize.Height) / mScale;

    var halfPixels = rangeMeasurement switch
    {
      RangeMeasurement.FullHorizontal => pixels,
      RangeMeasurement.CenterToClosestEdge => Math.Min(pixels, height) / 2.0,
      _ => throw new ApplicationException($"Unsupported range measurement: {rangeMeasurement}"),
    };

    // For example, Stars at 1000 by 800 pixels, scale 1 and range 40 gives halfPixels 400, so 40 /
    // 400 * 6076 = 607.6 feet per pixel. Asdex at width 1000 and range 30 gives 3000 / 1000 = 3.
    return unit switch
    {
      RangeUnits._100sFeet => (Range * 100.0) / halfPixels,
      RangeUnits.NauticalMiles => (Range / halfPixels) * 6076.00,
      _ => throw new ApplicationException($"Unsupported range units: {unit}"),
    };
  }
}
