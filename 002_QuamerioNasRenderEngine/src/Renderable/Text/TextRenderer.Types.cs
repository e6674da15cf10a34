/*
 * Small immutable records for per-character glyph metrics and a font type paired with a size.
 */
using System.Drawing;
using System.Numerics;

namespace Quamerio.Nas.Render.Engine.Renderable.Text;

internal record Character(Size Size, int TextureOffset, Vector2 Bearing, int Advance);

internal record FontSizePair(FontType FontType, int FontSize);
