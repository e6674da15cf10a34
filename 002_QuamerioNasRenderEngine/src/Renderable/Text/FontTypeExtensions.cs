namespace Quamerio.Nas.Render.Engine.Renderable.Text;

/// <summary>
/// Extension methods for <see cref="FontType"/>
/// </summary>
internal static class FontTypeExtensions
{
    /// <summary>
    /// Gets the resource name of the embedded binary file from which we can load this type of font.
    /// </summary>
    /// <param name="fontType">The font type</param>
    /// <returns></returns>
    internal static string GetResourceName(this FontType fontType) => $"Quamerio.Nas.Render.Engine.Assets.Fonts.{fontType}.bin";
}
