using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using Quamerio.Nas.Render.Engine.Models;
using Quamerio.Nas.Render.Engine.Models.Shaders;

namespace Quamerio.Nas.Render.Engine.Renderable.Text;

/// <summary>
/// Represents group text/font stuff, inside the same (vert) and colors (frag).
/// </summary>
internal class Text(
    IEnumerable<LocatedTextBlock> textBlocks,
    double zIndex,
    FontType fontType,
    int fontSize,
    bool renderToMainScreen = false)
    : RenderableElement(zIndex, renderToMainScreen ? Views.ViewType.MainScreen : Views.ViewType.Screen)
{
    /// <summary>
    /// The single text blocks/lines to render.
    /// </summary>
    internal IEnumerable<LocatedTextBlock> TextBlocks { get; } = textBlocks;

    /// <summary>
    /// The type of font.
    /// </summary>
    internal FontType FontType { get; } = fontType;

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
    internal int FontSize { get; } = fontSize;

    /// <summary>
    /// Render the item.
    /// </summary>
    internal override void Render(
        ShaderManager shaderManager,
        Views.ViewManager viewManager,
        TextRenderer textRenderer,
        PrimitiveRenderer primitiveRenderer,
        Matrix4x4 modelMatrix,
        IRenderOptions options) => textRenderer.Render(this, shaderManager, viewManager, modelMatrix);
}
