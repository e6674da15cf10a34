using System.Collections.Immutable;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Styles;

/// <summary>
/// Global data processing related extensions for BCGs.
/// </summary>
public static class BcgExtensions
{
    /// <summary>
    /// Converts an integer value to a <see cref="Bcg"/>.
    /// </summary>
    /// <param name="val">The value to be converted.</param>
    /// <returns>The associated <see cref="Bcg"/>.</returns>
    /// <exception cref="ArgumentException">Thrown if an invalid value is specified.</exception>
    public static Bcg ToBcg(this int val)
    {
        // Only map groups 1 to 40 are valid. Any other value throws instead of wrapping into
        // another BCG.
        if (val is < 1 or > 40)
        {
            throw new ArgumentException("Invalid value", nameof(val));
        }

        // This relies on MapGroup1 through MapGroup40 being consecutive enum values; for example,
        // 5 gives MapGroup1 + 4, which is MapGroup5.
        return Bcg.MapGroup1 + (val - 1);
    }

    /// <summary>
    /// Gets the constant value of a <see cref="BcgModifier"/>.
    /// </summary>
    /// <param name="bcgModifier">The <see cref="BcgModifier"/>.</param>
    /// <returns>The constant value of that modifier, or <see langword="null" /> if the modifier does not have one.</returns>
    public static int? GetConstantValue(this BcgModifier bcgModifier)
    {
        // Only C24 has a fixed value. Every other modifier gives null and takes its value from
        // settings such as MODIFIER_DEFAULTS.
        return bcgModifier switch
        {
            BcgModifier.C24 => 24,
            _ => null,
        };
    }

    /// <summary>
    /// The default BCG values.
    /// </summary>
    public static readonly ImmutableDictionary<Bcg, int> DEFAULTS = new Dictionary<Bcg, int>
    {
        { Bcg.Background, 26 },
        { Bcg.Cursor, 100 },
        { Bcg.Text, 90 },
        { Bcg.PairedTarget, 92 },
        { Bcg.UnpairedTarget , 92},
        { Bcg.PairedHistory , 16},
        { Bcg.UnpairedHistory , 16},
        { Bcg.Ldb , 60},
        { Bcg.Weather , 50},
        { Bcg.Nexrad , 50},
        { Bcg.SystemBrightness , 90},
        { Bcg.Button , 80},
        { Bcg.Border , 56},
        { Bcg.Toolbar , 40},
        { Bcg.ToolbarBorder , 50},
        { Bcg.ActiveBorderBorder , 56},
        { Bcg.Fdb , 90},
        { Bcg.SatComm , 90},
        { Bcg.OnFreq , 90},
        { Bcg.Fence , 90},
        { Bcg.DbFel , 80},
        { Bcg.Outage , 80},
        { Bcg.NonAdsb , 90},
        { Bcg.MapGroup1 , 12},
        { Bcg.MapGroup2 , 12},
        { Bcg.MapGroup3 , 12},
        { Bcg.MapGroup4 , 12},
        { Bcg.MapGroup5 , 12},
        { Bcg.MapGroup6 , 12},
        { Bcg.MapGroup7 , 12},
        { Bcg.MapGroup8 , 12},
        { Bcg.MapGroup9 , 12},
        { Bcg.MapGroup10 , 12},
        { Bcg.MapGroup11 , 12},
        { Bcg.MapGroup12 , 12},
        { Bcg.MapGroup13 , 12},
        { Bcg.MapGroup14 , 12},
        { Bcg.MapGroup15 , 12},
        { Bcg.MapGroup16 , 12},
        { Bcg.MapGroup17 , 12},
        { Bcg.MapGroup18 , 12},
        { Bcg.MapGroup19 , 12},
        { Bcg.MapGroup20 , 12},
        { Bcg.MapGroup21 , 12},
        { Bcg.MapGroup22 , 12},
        { Bcg.MapGroup23 , 12},
        { Bcg.MapGroup24 , 12},
        { Bcg.MapGroup25 , 12},
        { Bcg.MapGroup26 , 12},
        { Bcg.MapGroup27 , 12},
        { Bcg.MapGroup28 , 12},
        { Bcg.MapGroup29 , 12},
        { Bcg.MapGroup30 , 12},
        { Bcg.MapGroup31 , 12},
        { Bcg.MapGroup32 , 12},
        { Bcg.MapGroup33 , 12},
        { Bcg.MapGroup34 , 12},
        { Bcg.MapGroup35 , 12},
        { Bcg.MapGroup36 , 12},
        { Bcg.MapGroup37 , 12},
        { Bcg.MapGroup38 , 12},
        { Bcg.MapGroup39 , 12},
        { Bcg.MapGroup40 , 12},
    }.ToImmutableDictionary();

    /// <summary>
    /// The default BCG modifier values.
    /// </summary>
    public static readonly ImmutableDictionary<BcgModifier, int> MODIFIER_DEFAULTS = new Dictionary<BcgModifier, int>
    {
        { BcgModifier.Sldb, 5 },
        { BcgModifier.Portal, 0 },
        { BcgModifier.Line4, 0 },
        { BcgModifier.Dwell, 20 },
    }.ToImmutableDictionary();
}
