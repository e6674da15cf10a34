using System.Collections.Generic;
using System.Drawing;

namespace Quamerio.Nas.Render.Engine.Renderable.Text;

/// <summary>
/// Represents raw font data, as defined by the tools/font-importer project.
/// </summary>
/// <param name="LineHeight">The height of the line, in pixels</param>
/// <param name="Size">The size of the image, in pixels</param>
/// <param name="Bitmap">The raw bitmap data, one byte per pixel.</param>
/// <param name="Glyphs">The list of glyphs in the font</param>
internal record RawFont(int LineHeight, Size Size, byte[] Bitmap, List<Glyph> Glyphs);
