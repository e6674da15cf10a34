using System.Drawing;
using System.Numerics;

namespace Quamerio.Nas.Render.Engine.Renderable.Text;

/// <summary>
/// Represents a single character/symbol in a <see cref="Font"/>. Unique per character code.
/// </summary>
/// <param name="CharacterCode">The character code of the character</param>
/// <param name="Size">The size of the glyph</param>
/// <param name="TextureOffset">The offset of the character in the texture</param>
/// <param name="Bearing">Root offset for the character, when rendering</param>
/// <param name="Advance">How far to advance before rendering the next character</param>
internal record Glyph(int CharacterCode, Size Size, int TextureOffset, Vector2 Bearing, int Advance);
