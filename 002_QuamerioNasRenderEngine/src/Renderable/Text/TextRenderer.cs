/*
 * Lays out and draws text built from blocks of fragments, using fonts cached by type and size.
 * MeasureText and Render walk fragments with the same rule: each character moves the pen by its
 * advance, except the last one on a line, which adds only its glyph width. Render turns every
 * glyph, and every underline run, into a six-vertex quad and collects the quads for the whole
 * Text. It then uploads them into one shared vertex buffer, doubling that buffer when it is too
 * small, and issues a single triangle draw with the font atlas bound. Fonts are created on first
 * request and released with the renderer.
 */
#region Using Directives

using System.Drawing;
using System.Numerics;
using System.Runtime.InteropServices;

using OpenTK.Graphics.OpenGL;

using Quamerio.Nas.Render.Engine.Views;
using Quamerio.Nas.Render.Engine.Models;
using Quamerio.Nas.Render.Engine.Models.Shaders;

#endregion

namespace Quamerio.Nas.Render.Engine.Renderable.Text;

internal class TextRenderer : Deconstructable
{
    /// <summary>
    /// Fonts created on demand by GetOrAddFont; they stay cached until Deconstruct.
    /// </summary>
    private readonly Dictionary<FontSizePair, Font> mFonts = [];
    private VertexArray mVertexArray;
    private VertexBuffer mVertexBuffer;
    /// <summary>
    /// Capacity counts vertices, not bytes; it starts at 1024 and only grows by doubling.
    /// </summary>
    private int mBufferCapacity = 1024;

    internal TextRenderer()
    {
        this.mVertexBuffer = new(VertexPositionTextureColorColor.VertexInfo, this.mBufferCapacity);
        this.mVertexArray = new(this.mVertexBuffer);
    }

    internal Size MeasureText(TextBlock textBlock, FontType fontType, int fontSize)
    {
        Font font = this.GetOrAddFont(fontType, fontSize);
        int width = 0;
        int currentWidth = 0;
        // Height starts at one line; each line break that is not on the final fragment adds
        // LineSpacing plus another LineHeight.
        int height = font.LineHeight;

        for (int i = 0; i < textBlock.Fragments.Count; i++)
        {
            TextFragment fragment = textBlock.Fragments[i];

            for (int charIndex = 0; charIndex < fragment.Text.Length; charIndex++)
            {
                char c = fragment.Text[charIndex];
                // Characters the font lacks are skipped and add no width.
                if (!font.Characters.ContainsKey(c))
                {
                    continue;
                }

                if (IsLastCharOnLine(textBlock, fragment, i, charIndex))
                {
                    currentWidth += font.Characters[c].Size.Width;
                }
                else
                {
                    currentWidth += font.Characters[c].Advance;
                }
            }

            // For example, two fragments where the first ends a line, with LineHeight 20 and
            // LineSpacing 4, give a height of 20 + 4 + 20 = 44; a break on the final fragment adds
            // nothing.
            if (fragment.AddNewLineToEnd && i != textBlock.Fragments.Count - 1)
            {
                height += textBlock.LineSpacing;
                height += font.LineHeight;
                width = Math.Max(width, currentWidth);
                currentWidth = 0;
            }
        }

        // Folds in the last line, which the loop only compares at a break.
        width = Math.Max(width, currentWidth);

        return new(width, height);
    }

    internal int GetCharAdvance(FontType fontType, int fontSize)
    {
        // Uses the '0' glyph's advance as a fixed per-character width, so the font is assumed to
        // hold a '0' glyph.
        return this.GetOrAddFont(fontType, fontSize).Characters['0'].Advance;
    }

    internal void Render(Text text, ShaderManager shaderManager, ViewManager viewManager, Matrix4x4 modelMatrix)
    {
        ShaderProgram shaderProgram = shaderManager.Get(Shader.Font);
        shaderProgram.SetUniform(ShaderUniform.Projection, viewManager.ScreenViewProjectionMatrix);
        Font font = this.GetOrAddFont(text.FontType, text.FontSize);

        GL.ActiveTexture(TextureUnit.Texture0);
        GL.BindTexture(TextureTarget.Texture2D, font.TextureHandle);

        List<VertexPositionTextureColorColor> vertices = [];

        foreach (LocatedTextBlock locatedTextBlock in text.TextBlocks)
        {
            // The pen is relative to the block's Location. currentHeight starts one LineHeight
            // down and acts as the baseline, so the baseline minus Bearing.Y gives the glyph's top
            // edge.
            float currentWidth = 0;
            float? underlineStartX = null;
            float? underlineEndX = null;
            float currentHeight = font.LineHeight;

            for (int i = 0; i < locatedTextBlock.TextBlock.Fragments.Count; i++)
            {
                TextFragment fragment = locatedTextBlock.TextBlock.Fragments[i];
                // An underline run starts at the first underlined fragment reached and can span
                // consecutive underlined fragments until IsLastUnderlinedChar closes it.
                if (!underlineStartX.HasValue && fragment.Underlined)
                {
                    underlineStartX = currentWidth;
                }

                for (int charIndex = 0; charIndex < fragment.Text.Length; charIndex++)
                {
                    char c = fragment.Text[charIndex];
                    if (!font.Characters.ContainsKey(c))
                    {
                        continue;
                    }

                    Character charInfo = font.Characters[c];
                    float x = currentWidth + charInfo.Bearing.X;
                    float y = currentHeight - charInfo.Bearing.Y;

                    vertices.AddRange(GenerateVertices(
                        new(locatedTextBlock.Location.X + x, locatedTextBlock.Location.Y + y),
                        font,
                        charInfo,
                        fragment.Color,
                        fragment.BackgroundColor));

                    if (fragment.Underlined && IsLastUnderlinedChar(locatedTextBlock.TextBlock, fragment, i, charIndex))
                    {
                        // The run ends at this glyph's right edge, not after its advance.
                        underlineEndX = currentWidth + charInfo.Size.Width;
                    }

                    if (IsLastCharOnLine(locatedTextBlock.TextBlock, fragment, i, charIndex))
                    {
                        currentWidth += charInfo.Size.Width;
                    }
                    else
                    {
                        currentWidth += charInfo.Advance;
                    }
                }

                // The underline stretches the '_' glyph across the run at that glyph's own height,
                // with a transparent background. For example, a run from 10 to 58 gives a quad 48
                // wide starting at x = 10.
                if (fragment.Underlined && underlineEndX.HasValue)
                {
                    Character underscore = font.Characters['_'];
                    float y = currentHeight - underscore.Bearing.Y;
                    float width = underlineEndX.Value - underlineStartX!.Value;

                    vertices.AddRange(GenerateVertices(
                        new(locatedTextBlock.Location.X + underlineStartX.Value, locatedTextBlock.Location.Y + y),
                        font,
                        underscore,
                        fragment.UnderlineColor,
                        Color.Empty,
                        width));

                    underlineStartX = null;
                    underlineEndX = null;
                }

                // A break resets the pen to the left and lowers the baseline by LineHeight plus
                // LineSpacing. Unlike MeasureText, this also runs on the final fragment, where
                // nothing follows it.
                if (fragment.AddNewLineToEnd)
                {
                    currentHeight += font.LineHeight + locatedTextBlock.TextBlock.LineSpacing;
                    currentWidth = 0;
                }
            }
        }

        if (vertices.Count == 0)
        {
            return;
        }

        // The caller's matrix is combined with either the main-screen or the screen view model
        // matrix, chosen by the Text's view type.
        shaderProgram.SetUniform(
            ShaderUniform.Model,
            modelMatrix *
                (text.ViewType == ViewType.MainScreen
                    ? viewManager.MainScreenViewModelMatrix
                    : viewManager.ScreenViewModelMatrix));
        shaderProgram.Use();

        // Grows the buffer first, because SetData rejects arrays longer than the vertex count.
        this.EnsureBufferCapacity(vertices.Count);
        this.mVertexBuffer.SetData(vertices.ToArray());

        GL.BindVertexArray(this.mVertexArray.VertexArrayHandle);
        // The count is always a multiple of six: two triangles per glyph or underline quad.
        GL.DrawArrays(PrimitiveType.Triangles, 0, vertices.Count);
        GL.BindVertexArray(0);
        GL.BindTexture(TextureTarget.Texture2D, 0);
    }

    /// <summary>
    /// True only for the final character of a fragment that either ends with a line break or is the
    /// block's last fragment. A fragment continuing on the same line returns false.
    /// </summary>
    private static bool IsLastCharOnLine(TextBlock textBlock, TextFragment fragment, int fragmentIndex, int charIndex)
    {
        if (charIndex < fragment.Text.Length - 1)
        {
            return false;
        }

        if (fragment.AddNewLineToEnd)
        {
            return true;
        }

        if (fragmentIndex == textBlock.Fragments.Count - 1)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Closes a run at the end of a line or before a non-underlined fragment. The second test
    /// ignores charIndex, so every character in such a fragment matches; Render keeps overwriting
    /// underlineEndX, and the last character's value wins.
    /// </summary>
    private static bool IsLastUnderlinedChar(TextBlock textBlock, TextFragment fragment, int fragmentIndex, int charIndex)
    {
        if (IsLastCharOnLine(textBlock, fragment, fragmentIndex, charIndex))
        {
            return true;
        }

        if (fragmentIndex < textBlock.Fragments.Count - 1 && !textBlock.Fragments[fragmentIndex + 1].Underlined)
        {
            return true;
        }

        return false;
    }

    internal bool FontExists(FontType type, int size)
    {
        return this.mFonts.ContainsKey(new(type, size));
    }

    /// <summary>
    /// Creates and caches a font the first time a type and size pair is requested; later calls with
    /// the same pair return the same instance.
    /// </summary>
    internal Font GetOrAddFont(FontType type, int size)
    {
        FontSizePair key = new(type, size);
        if (!this.mFonts.TryGetValue(key, out Font? font))
        {
            font = new(type, size);
            this.mFonts.Add(key, font);
        }

        return font;
    }

    /// <summary>
    /// Doubles until large enough, recreating the buffer and array at each step. For example, 3000
    /// vertices grow 1024 to 2048 and then 4096. Old contents are not copied, and Render uploads
    /// the full vertex list right after.
    /// </summary>
    private void EnsureBufferCapacity(int size)
    {
        while (this.mBufferCapacity < size)
        {
            this.mBufferCapacity *= 2;
            this.mVertexBuffer.Deconstruct();
            this.mVertexArray.Deconstruct();

            this.mVertexBuffer = new(VertexPositionTextureColorColor.VertexInfo, this.mBufferCapacity);
            this.mVertexArray = new(this.mVertexBuffer);
        }
    }

    public static List<VertexPositionTextureColorColor> GenerateVertices(
        Vector2 position,
        Font font,
        Character character,
        Color color,
        Color backgroundColor,
        double? width = null)
    {
        // The width argument changes only the quad's width, while the texture coordinates always
        // span the glyph's own width, so the underscore image is stretched.
        width ??= character.Size.Width;
        Vector2 topLeft = position;
        Vector2 topRight = new((float)(position.X + width), position.Y);
        Vector2 bottomRight = new((float)(position.X + width), position.Y + character.Size.Height);
        Vector2 bottomLeft = new(position.X, position.Y + character.Size.Height);

        // Texture coordinates select the glyph's slice of the atlas, from TextureOffset to
        // TextureOffset plus width, divided by the atlas size. For example, offset 100 and width
        // 10 in a 1000-wide atlas give u from 0.1 to 0.11.
        float xMultiplier = 1f / font.TextureSize.Width;
        float yMultiplier = 1f / font.TextureSize.Height;

        Vector2 topLeftUv = new(character.TextureOffset * xMultiplier, 0);
        Vector2 topRightUv = new((character.TextureOffset + character.Size.Width) * xMultiplier, 0);
        Vector2 bottomRightUv = new((character.TextureOffset + character.Size.Width) * xMultiplier, character.Size.Height * yMultiplier);
        Vector2 bottomLeftUv = new(character.TextureOffset * xMultiplier, character.Size.Height * yMultiplier);

        // Each channel is converted from a 0 to 255 byte to a 0 to 1 float.
        Vector4 textColor = new(color.R / 255f, color.G / 255f, color.B / 255f, color.A / 255f);
        Vector4 bgColor = new(backgroundColor.R / 255f, backgroundColor.G / 255f, backgroundColor.B / 255f, backgroundColor.A / 255f);

        const int NUM_VERTICES = 6;
        List<VertexPositionTextureColorColor> vertices = new(NUM_VERTICES);
        // SetCount sizes the list to six default entries so the span writes below fill it in place
        // without Add calls.
        CollectionsMarshal.SetCount(vertices, NUM_VERTICES);
        Span<VertexPositionTextureColorColor> span = CollectionsMarshal.AsSpan(vertices);
        // Two triangles share the top-left and bottom-right corners: top-left, top-right,
        // bottom-right, then top-left, bottom-right, bottom-left.
        span[0] = new VertexPositionTextureColorColor(topLeft, topLeftUv, textColor, bgColor);
        span[1] = new VertexPositionTextureColorColor(topRight, topRightUv, textColor, bgColor);
        span[2] = new VertexPositionTextureColorColor(bottomRight, bottomRightUv, textColor, bgColor);

        span[3] = new VertexPositionTextureColorColor(topLeft, topLeftUv, textColor, bgColor);
        span[4] = new VertexPositionTextureColorColor(bottomRight, bottomRightUv, textColor, bgColor);
        span[5] = new VertexPositionTextureColorColor(bottomLeft, bottomLeftUv, textColor, bgColor);

        return vertices;
    }

    internal override void Deconstruct()
    {
        if (this.mIsDeconstructed)
        {
            return;
        }

        // Releases the vertex array, the vertex buffer and then every cached font; the dictionary
        // entries themselves are not removed.
        this.mVertexArray.Deconstruct();
        this.mVertexBuffer.Deconstruct();
        this.mFonts.Values.ToList().ForEach(f => f.Deconstruct());

        base.Deconstruct();
    }
}
