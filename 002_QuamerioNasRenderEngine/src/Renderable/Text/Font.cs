using OpenTK.Graphics.OpenGL;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using Quamerio.Nas.Render.Engine.Models;

namespace Quamerio.Nas.Render.Engine.Renderable.Text;

/// <summary>
/// Represents a font loaded from the assets' binary file. This is unique per type/size.
/// </summary>
/// <remarks>
/// The model we use for fonts is that we have a font file per font family and size. That font contains information on
/// the number of glyphs in that file, their size and coordinates in the texture, and how to align them. In essence,
/// it is a sprite sheet with metadata describing various glyphs and their locations.
///
/// We convert the data to binary in the form of raw bitmaps and bounding box and character info, loading that at
/// runtime into a texture. This texture is then bound to the text object we render.
/// </remarks>
internal class Font : Deconstructable
{
    /// <summary>
    /// The type of font.
    /// </summary>
    internal FontType Type { get; }

    /// <summary>
    /// The texture handle.
    /// </summary>
    /// <remarks>
    /// Rendering text is a lot more efficient using this method (which is really how modern OpenGL works anyway) but
    /// poses a unique problem. Each texture can only have one color and size per character. So if we have a string of
    /// text, one word would have its own color, the other word would have a different color. Each word is composited
    /// as its own text object and bound to its own texture.
    /// </remarks>
    internal int TextureHandle { get; private set; }

    /// <summary>
    /// The glyphs in this font, indexed by their code.
    /// </summary>
    internal Dictionary<int, Character> Characters { get; } = [];

    /// <summary>
    /// The size of the font, in the below format.
    /// </summary>
    /// <remarks>
    /// We deviate from industry standards here, as otherwise we can't fit documents in a smaller window. iCAS uses
    /// different, smaller sizes, so I assume this is to compensate for the lower fidelity.
    ///
    /// Given https://learn.microsoft.com/en-us/typography/font-list/consolas we could use the following to convert
    /// our sizes to typical sizes:
    ///
    ///   6px = 4  pt
    ///   7px = 5  pt
    ///   8px = 6  pt
    ///   9px = 7  pt
    ///   10  = 8  pt
    ///   14  = 9  pt
    ///   16  = 10 pt
    ///   18  = 11 pt
    ///   20  = 12 pt
    ///
    /// 
    /// </remarks>
    internal int Size { get; }

    /// <summary>
    /// The height of each line, in pixels.
    /// </summary>
    internal int LineHeight { get; }

    /// <summary>
    /// The size of the bitmap in pixels. Note that this is actually a square.
    /// </summary>
    internal Size TextureSize { get; }

    /// <summary>
    /// Constructs the font and glyph cache from the embedded font data.
    /// </summary>
    /// <param name="type">The type of font</param>
    /// <param name="size">The size of the font</param>
    internal Font(FontType type, int size)
    {
        Type = type;
        Size = size;

        // Glyph rows are one byte per pixel with no padding, so unpacking must use byte alignment;
        // the default of 4 would skew any sheet whose width is not a multiple of 4.
        GL.PixelStore(PixelStoreParameter.UnpackAlignment, 1);
        // The texture bound below goes to unit 0.
        GL.ActiveTexture(TextureUnit.Texture0);
        try
        {
            // The sheet is read before any texture is generated, so a missing font or size throws
            // without leaving a texture behind.
            var rawFont = LoadFont(type, size);
            LineHeight = rawFont.LineHeight;
            TextureSize = rawFont.Size;

            TextureHandle = GL.GenTexture();
            GL.BindTexture(TextureTarget.Texture2D, TextureHandle);
            // R8 with Red/UnsignedByte expects exactly width * height bytes, e.g. 256 x 128 gives
            // 32768.
            GL.TexImage2D(TextureTarget.Texture2D, 0, PixelInternalFormat.R8, rawFont.Size.Width, rawFont.Size.Height,
                0, PixelFormat.Red, PixelType.UnsignedByte, rawFont.Bitmap);

            // Nearest filtering keeps glyph pixels crisp and avoids blending in neighbouring
            // glyphs from the sheet; clamping stops edge samples wrapping to the opposite side.
            GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMinFilter, (int)TextureMinFilter.Nearest);
            GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMagFilter, (int)TextureMagFilter.Nearest);
            GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureWrapS, (int)TextureWrapMode.ClampToEdge);
            GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureWrapT, (int)TextureWrapMode.ClampToEdge);

            foreach (var glyph in rawFont.Glyphs)
            {
                var character = new Character(glyph.Size, glyph.TextureOffset, glyph.Bearing, glyph.Advance);
                // A repeated character code makes Add throw.
                Characters.Add(glyph.CharacterCode, character);
            }
        }
        finally
        {
            // Runs even when loading throws, restoring the default alignment of 4 and leaving no
            // texture bound.
            GL.BindTexture(TextureTarget.Texture2D, 0);
            GL.PixelStore(PixelStoreParameter.UnpackAlignment, 4);
        }
    }

    /// <summary>
    /// Loads the raw font data of the given type and size from the embedded resources.
    /// </summary>
    /// <param name="type">The type of font</param>
    /// <param name="size">The size of the font</param>
    /// <exception cref="ArgumentException"></exception>
    /// <exception cref="InvalidOperationException"></exception>
    private static RawFont LoadFont(FontType type, int size)
    {
        var stream = Assembly
            .GetExecutingAssembly()
            .GetManifestResourceStream(FontTypeExtensions.GetResourceName(type));

        if (stream == null)
        {
            throw new ArgumentException($"Unable to locate font {type}", nameof(type));
        }

        var rawFonts = new Dictionary<int, RawFont>();
        using var reader = new BinaryReader(stream);
        // The resource is a sequence of entries, each an Int32 size followed by one font; every
        // entry is parsed even after the wanted size, and a repeated size makes Add throw.
        while (reader.BaseStream.Position != reader.BaseStream.Length)
        {
            var fontSize = reader.ReadInt32();
            rawFonts.Add(fontSize, ReadRawFont(reader));
        }

        if (!rawFonts.TryGetValue(size, out var rawFont))
        {
            throw new ArgumentException($"Font {type} does not contain an entry for the given size", nameof(size));
        }

        return rawFont;
    }

    /// <summary>
    /// Reads the raw font entry from the given stream.
    /// </summary>
    /// <param name="reader">The binary reader from which to read the data</param>
    private static RawFont ReadRawFont(BinaryReader reader)
    {
        // Entry layout is line height, width, height, the bitmap as width * height bytes, then the
        // glyph table.
        var lineHeight = reader.ReadInt32();
        var width = reader.ReadInt32();
        var height = reader.ReadInt32();
        var bitmap = reader.ReadBytes(width * height);

        var glyphs = ReadGlyphs(reader);

        return new RawFont(lineHeight, new Size(width, height), bitmap, glyphs);
    }

    /// <summary>
    /// Reads the glyphs from the given stream
    /// </summary>
    /// <param name="reader">The binary reader from which to read the data</param>
    private static List<Glyph> ReadGlyphs(BinaryReader reader)
    {
        // An Int32 count followed by that many glyph records; zero or a negative count yields no
        // glyphs.
        var numGlyphs = reader.ReadInt32();
        var glyphs = new List<Glyph>();
        for (var ix = 1; ix <= numGlyphs; ix++)
        {
            glyphs.Add(ReadGlyph(reader));
        }

        return glyphs;
    }

    /// <summary>
    /// Loads an individual glyph from the given stream
    /// </summary>
    /// <param name="reader"></param>
    private static Glyph ReadGlyph(BinaryReader reader)
    {
        // Seven Int32 values, 28 bytes per glyph, in this fixed order.
        var charCode = reader.ReadInt32();
        var width = reader.ReadInt32();
        var height = reader.ReadInt32();
        var textureOffset = reader.ReadInt32();

        var bearingX = reader.ReadInt32();
        var bearingY = reader.ReadInt32();

        var advance = reader.ReadInt32();

        return new Glyph(charCode,
            new Size(width, height),
            textureOffset,
            new System.Numerics.Vector2(bearingX, bearingY),
            advance);
    }

    internal override void Deconstruct()
    {
        // Already deconstructed, so skip rather than delete the handle twice.
        if (mIsDeconstructed)
        {
            return;
        }

        GL.BindTexture(TextureTarget.Texture2D, 0);
        GL.DeleteTexture(TextureHandle);

        base.Deconstruct();
    }
}
