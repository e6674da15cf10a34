using System.Drawing;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Styles;

/// <summary>
/// Maps display color names to RGB values, optionally gamma-correcting them, for both the normal
/// and the dim variant of each color.
/// </summary>
public static class EramColorExtensions
{
    /// <summary>
    /// Gets the corrected RGB color for the given <see cref="EramColor" />.
    /// </summary>
    /// <param name="color">The <see cref="EramColor" />.</param>
    /// <returns>The gamma-corrected RGB color for the given <see cref="EramColor" />.</returns>
    public static Color GetColor(this EramColor? color)
    {
        // A missing color yields default(Color), which is all-zero ARGB, so callers get a fully
        // transparent black rather than an exception.
        if (!color.HasValue)
        {
            return default;
        }

        Color rawColor = color.Value.GetRawColor();
        // The check is inverted from what the name suggests: colors reported as already corrected
        // are returned raw, and only the rest go through ApplyGammaCorrection.
        return color.Value.IsGammaCorrected() ? rawColor : ApplyGammaCorrection(rawColor, 2.2);
    }

    /// <inheritdoc cref="GetColor(EramColor?)"/>
    public static Color GetColor(this EramColor color)
    {
        // Routes through the nullable overload so both share one code path; a non-null value never
        // hits the default branch.
        return ((EramColor?)color).GetColor();
    }

    /// <summary>
    /// Gets the corrected RGB dim color for the given <see cref="EramColor" />.
    /// </summary>
    /// <param name="color">The <see cref="EramColor" />.</param>
    /// <returns>The gamma-corrected RGB dim color for the given <see cref="EramColor" />.</returns>
    public static Color GetDimColor(this EramColor? color)
    {
        if (!color.HasValue)
        {
            return default;
        }

        Color rawColor = color.Value.GetRawDimColor();
        // Dim colors use the same correction rule as the base color, keyed on the enum value
        // rather than on the dim RGB.
        return color.Value.IsGammaCorrected() ? rawColor : ApplyGammaCorrection(rawColor, 2.2);
    }

    /// <inheritdoc cref="GetDimColor(EramColor?)"/>
    public static Color GetDimColor(this EramColor color)
    {
        return ((EramColor?)color).GetDimColor();
    }

    /// <summary>
    /// Gets the RGB color for the given <see cref="EramColor" />.
    /// </summary>
    /// <param name="color">The <see cref="EramColor" />.</param>
    /// <returns>The RGB color for the given <see cref="EramColor" />.</returns>
    private static Color GetRawColor(this EramColor color)
    {
        // Any enum value not listed here throws ArgumentException, so a new EramColor member must
        // get an entry before it is drawn.
        return color switch
        {
            // Masters
            EramColor.White => Color.FromArgb(243, 243, 243),
            EramColor.SystemWhite => Color.FromArgb(255, 255, 255),
            EramColor.Gray => Color.FromArgb(199, 199, 199),
            EramColor.UserEntryShadingGray => Color.FromArgb(95, 95, 95),
            EramColor.LightGray => Color.FromArgb(210, 210, 210), // Pending Delete (ED ER 9.2)
            EramColor.PendingDeleteLightGray => Color.FromArgb(200, 200, 200), // Pending Delete (ED ER 4.9)
            EramColor.Black => Color.FromArgb(0, 0, 0),
            EramColor.Yellow => Color.FromArgb(200, 200, 0),
            EramColor.OldYellow => Color.FromArgb(255, 255, 0),
            EramColor.SystemYellow => Color.FromArgb(250, 255, 186),
            EramColor.Red => Color.FromArgb(243, 0, 0),
            EramColor.OutageRed => Color.FromArgb(200, 0, 0),
            EramColor.SystemRed => Color.FromArgb(255, 0, 0),
            EramColor.Green => Color.FromArgb(0, 243, 0),
            EramColor.IncDecGreen => Color.FromArgb(0, 205, 0),
            EramColor.SystemGreen => Color.FromArgb(0, 255, 0),
            EramColor.NexradBlue => Color.FromArgb(0, 0, 188),
            EramColor.DarkBlue or EramColor.Blue => Color.FromArgb(0, 0, 212),
            EramColor.Coral => Color.FromArgb(243, 50, 207),
            EramColor.BurntCoral => Color.FromArgb(220, 160, 155), // ED REC p.10
            EramColor.SystemCoral => Color.FromArgb(255, 224, 219),
            EramColor.Teal => Color.FromArgb(0, 201, 212), // ED REC p.11-12
            EramColor.NexradCyan => Color.FromArgb(0, 188, 174),
            EramColor.Cyan => Color.FromArgb(0, 240, 240),
            EramColor.Gold => Color.FromArgb(207, 212, 12),
            EramColor.BrightGold => Color.FromArgb(255, 255, 161),
            EramColor.BrightCoral or EramColor.Orange or EramColor.SsaOrange => Color.FromArgb(255, 140, 0),
            EramColor.DarkGray => Color.FromArgb(110, 110, 110),

            // Fallback
            _ => throw new ArgumentException($"Invalid color: {color}.", nameof(color))
        };
    }

    /// <summary>
    /// Gets the RGB dim color for the given <see cref="EramColor" />.
    /// </summary>
    /// <param name="color">The <see cref="EramColor" />.</param>
    /// <returns>The RGB dim color for the given <see cref="EramColor" />.</returns>
    private static Color GetRawDimColor(this EramColor color)
    {
        // Only colors with a distinct dim shade are listed; every other value falls back to
        // GetRawColor, so a color missing from both tables still throws.
        return color switch
        {
            // Masters
            EramColor.White => Color.FromArgb(199, 199, 199),
            EramColor.Gray => Color.FromArgb(155, 155, 155),
            EramColor.Yellow => Color.FromArgb(100, 100, 0),
            EramColor.Red => Color.FromArgb(199, 0, 0),
            EramColor.Green => Color.FromArgb(0, 199, 0),
            EramColor.Coral => Color.FromArgb(199, 6, 163),
            EramColor.BrightCoral or EramColor.Orange or EramColor.SsaOrange => Color.FromArgb(211, 96, 0),

            // Fallback
            _ => color.GetRawColor(),
        };
    }

    /// <summary>
    /// Gets whether or not colors of the given <see cref="EramColor" /> are gamma corrected already.
    /// </summary>
    /// <param name="color">The <see cref="EramColor" />.</param>
    /// <returns>Whether or not colors of the given <see cref="EramColor" /> are gamma corrected already.</returns>
    public static bool IsGammaCorrected(this EramColor color) => color is not (EramColor.Yellow or EramColor.Coral or EramColor.SystemWhite or EramColor.SystemYellow or EramColor.SystemCoral);

    /// <summary>
    /// Applies gamma correction to a raw RGB color to compensate for CRT
    /// displays that may have a gamma curve different from 2.2.
    /// </summary>
    /// <param name="rawColor">The rgb color to apply correct to.</param>
    /// <param name="gamma">The gamma correction factor.</param>
    private static Color ApplyGammaCorrection(Color rawColor, double gamma = 2.2)
    {
        // Exponent is 1/gamma, which raises the value: with gamma 2.2, a channel of 100 becomes
        // 255 * (100/255)^(1/2.2) + 0.5, truncated to 166.
        double inverseGamma = 1.0 / gamma;

        // Adding 0.5 before the int cast rounds to nearest for these non-negative values; 0 stays
        // 0 and 255 stays 255, so results remain in 0 to 255.
        int correctedR = (int)(255 * Math.Pow(rawColor.R / 255.0, inverseGamma) + 0.5);
        int correctedG = (int)(255 * Math.Pow(rawColor.G / 255.0, inverseGamma) + 0.5);
        int correctedB = (int)(255 * Math.Pow(rawColor.B / 255.0, inverseGamma) + 0.5);
        
        // The three-argument FromArgb sets alpha to 255, so any alpha in the input color is not
        // carried over.
        return Color.FromArgb(correctedR, correctedG, correctedB);
    }
}
