/*
 * Maps each line style to the stipple pattern bits, repeat factor and pattern length that
 * LineStrip.Render passes to the line shader. Any style not listed falls back to pattern 1, factor
 * 1 and length 1.
 */
using Quamerio.Nas.Data.VideoMaps;

namespace Quamerio.Nas.Render.Engine.Renderable
{
  public static class LineStyleExtensions
  {
    public static uint GetStipplePattern(this LineStyle style)
    {
      return style switch
      {
        LineStyle.LongDashed => 0b0000000000000001,
        LineStyle.ShortDashed => 0b0000000000000001,
        LineStyle.LongDashShortDash => 0b0000000000001011,
        _ => 0b0000000000000001
      };
    }
    /// <summary>
    /// LongDashed and ShortDashed share the same pattern and length, so their factor, 24 against
    /// 12, is the only thing that differs.
    /// </summary>
    public static int GetStippleFactor(this LineStyle style)
    {
      return style switch
      {
        LineStyle.LongDashed => 24,
        LineStyle.ShortDashed => 12,
        LineStyle.LongDashShortDash => 12,
        _ => 1
      };
    }
    public static int GetPatternLength(this LineStyle style)
    {
      return style switch
      {
        LineStyle.LongDashed => 2,
        LineStyle.ShortDashed => 2,
        LineStyle.LongDashShortDash => 5,
        _ => 1
      };
    }
  }
}
