namespace Quamerio.Nas.Render.Engine.Renderable.Text;

/// <summary>
/// enumerated type for font definitions to be used by the <see cref="TextElement" />
/// </summary>
public enum FontType
{
    /// <summary>
    /// ASDE-X font, named "ASDE-X Font.json"
    /// </summary>
    Asdex,

    /// <summary>
    /// ERAM Text font, named "ERAM Text.json"
    /// </summary>
    EramText,

    /// <summary>
    /// ERAM Position Symbol font, named "ERAM Position Symbols.json"
    /// </summary>
    EramPositionSymbols,

    /// <summary>
    /// ERAM Target Symbol font, named "ERAM Target Symbol.json"
    /// </summary>
    EramTargetSymbols,

    /// <summary>
    /// ERAM Geomap Symbol font, named "ERAM Geomap Symbol.json"
    /// </summary>
    EramGeomapSymbols,

    /// <summary>
    /// SaabSaid font, named "SaabSaid.json"
    /// </summary>
    SaabSaid,

    /// <summary>
    /// STARS font, named "STARS Text.json"
    /// </summary>
    Stars,

    /// <summary>
    /// STARS Outline font, named "STARS Outline.json"
    /// </summary>
    StarsOutline,

    /// <summary>
    /// TowerCab font, named "LCD-7.json"
    /// </summary>
    TowerCab,
}
