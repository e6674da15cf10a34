namespace Quamerio.Nas.Crc.Ui.Displays.Stars.Crda;

/// <summary>
/// Disabled is declared first, so it is the default value of this enum.
/// </summary>
public enum CrdaMode
{
    /// <summary>
    /// Don't check for CRDA pairs.
    /// </summary>
    Disabled,

    /// <summary>
    /// CRDA pairs should be staggered.
    /// </summary>
    Stagger,

    /// <summary>
    /// CRDA pairs should be tied.
    /// </summary>
    Tie,
}
