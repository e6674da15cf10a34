/*
 * Resolves ERAM font size categories to numbers: GetConstantValue gives fixed sizes for members
 * that never depend on settings and null for the rest, while DEFAULTS holds starting values for
 * seven settings-driven categories.
 */
using System.Collections.Immutable;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Styles;

public static class FontSizeExtensions
{
    /// <summary>
    /// Gets the constant font size value for the given <see cref="FontSize" />.
    /// </summary>
    /// <param name="fontSize">The <see cref="FontSize" />.</param>
    /// <returns>The constant font size value for the given <see cref="FontSize" />.</returns>
    public static int? GetConstantValue(this FontSize fontSize)
    {
        // Target and track-symbol categories map to 1 and Banner to 5; any member not listed, such
        // as Fdb, Line4 or Portal, yields null, so the caller must look the size up elsewhere.
        return fontSize switch
        {
            FontSize.Zero => 0,
            FontSize.One => 1,
            FontSize.Two => 2,
            FontSize.Three => 3,
            FontSize.Four => 4,
            FontSize.Five => 5,
            FontSize.PrimaryTarget => 1,
            FontSize.SpiBeaconTarget => 1,
            FontSize.MciBeaconTarget => 1,
            FontSize.VfrBeaconTarget => 1,
            FontSize.UnpairedMciAlertIneligibleBeaconTarget => 1,
            FontSize.PairedBeaconTarget => 1,
            FontSize.ReducedSeparationBeaconTarget => 1,
            FontSize.Banner => 5,
            FontSize.FlatTrackSymbol => 1,
            FontSize.FreeTrackSymbol => 1,
            FontSize.CoastTrackSymbol => 1,
            FontSize.HoldTrackSymbol => 1,
            FontSize.CdbTrackSymbol => 1,
            _ => null,
        };
    }

    /// <summary>
    /// Line4 and Portal start at 0; Style.Calculate adds their setting to the Fdb size, so 0 leaves
    /// them the same size as Fdb.
    /// </summary>
    public static readonly ImmutableDictionary<FontSize, int> DEFAULTS = new Dictionary<FontSize, int>
    {
        { FontSize.Fdb, 1 },
        { FontSize.Toolbar, 1 },
        { FontSize.Rdb, 1 },
        { FontSize.Ldb, 1 },
        { FontSize.Outage, 1 },
        { FontSize.Line4, 0 },
        { FontSize.Portal, 0 }
    }.ToImmutableDictionary();
}
