namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Styles;

/// <summary>
/// A modifier for a <see cref="Bcg"/>, which describes that the color should be dark gray rather than black.
/// </summary>
public enum BcgModifier
{
    /// <summary>
    /// Data block variants that use the dark-gray version of their group colour.
    /// </summary>
    Sldb,
    Portal,
    Line4,
    Dwell,
    C24
}
