/*
 * Turns ERAM color, brightness-group and font-size choices into concrete render colors and a font
 * size. The constructor stores the unresolved inputs and sets ForegroundColor, ForegroundColorDim
 * and BackgroundColor from the gamma-corrected palette with no brightness applied. Calculate then
 * rebuilds every color, scaled by a brightness taken from the display settings, the brightness
 * group and any modifiers, and resolves FontSize. ForegroundColorSystemBrightness and FontSize
 * keep their default values until Calculate runs. When a style uses Bcg.Derived or
 * FontSize.Derived, the Derived setters must be assigned before Calculate, since it reads them.
 */
using System.Drawing;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Settings;
using Quamerio.Nas.Crc.Utils;
using Quamerio.Nas.Render.Engine.Utils;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Styles;

public class Style
{
    /// <summary>
    /// Brightness floor in percent: with system brightness at 0, every color is scaled to at most
    /// 66 percent.
    /// </summary>
    private const int BACKLIGHT_MIN = 66;
    private const int MIN_FONT_SIZE = 0;
    private const int MAX_FONT_SIZE = 8;

    /// <summary>
    /// Unresolved inputs are kept so Calculate can be rerun whenever the display settings change.
    /// </summary>
    private readonly EramColor? mForegroundColor;
    private readonly EramColor? mBackgroundColor;
    private readonly Bcg? mForegroundBcg;
    private readonly Bcg? mBackgroundBcg;
    private readonly List<BcgModifier> mForegroundBcgModifiers;
    private readonly List<BcgModifier> mBackgroundBcgModifiers;
    private readonly FontSize? mFontSize;

    public Color ForegroundColor { get; private set; }
    public Color ForegroundColorSystemBrightness { get; private set; }
    public Color ForegroundColorDim { get; private set; }
    public Color BackgroundColor { get; private set; }
    /// <summary>
    /// Read only when the brightness group is Bcg.Derived; the background variant below is used for
    /// background colors.
    /// </summary>
    public int DerivedBrightness { private get; set; }
    public int DerivedBackgroundBrightness { private get; set; }
    public int DerivedFontSize { private get; set; }

    /// <summary>
    /// Stays 0 until Calculate assigns it.
    /// </summary>
    public int FontSize { get; private set; }

    public Style(EramColor foregroundColor, Bcg foregroundBcg, FontSize? fontSize = null)
        : this(foregroundColor, null, foregroundBcg, null, null, null, fontSize)
    {
    }

    public Style(EramColor foregroundColor, Bcg foregroundBcg, List<BcgModifier> foregroundBcgModifiers, FontSize? fontSize = null)
        : this(foregroundColor, null, foregroundBcg, null, foregroundBcgModifiers, null, fontSize)
    {
    }

    public Style(EramColor foregroundColor, EramColor backgroundColor, Bcg foregroundBcg, Bcg backgroundBcg, FontSize? fontSize = null)
        : this(
            foregroundColor, backgroundColor, foregroundBcg, backgroundBcg, null, null,
            fontSize)
    {
    }
    
    public Style(EramColor? foregroundColor = null, EramColor? backgroundColor = null, Bcg? foregroundBcg = null, Bcg? backgroundBcg = null, List<BcgModifier>? foregroundBcgModifiers = null, List<BcgModifier>? backgroundBcgModifiers = null, FontSize? fontSize = null)
    {
        mForegroundColor = foregroundColor;
        mBackgroundColor = backgroundColor;
        mForegroundBcg = foregroundBcg;
        mBackgroundBcg = backgroundBcg;
        // Empty lists let the modifier loop run without null checks.
        mForegroundBcgModifiers = foregroundBcgModifiers ?? [];
        mBackgroundBcgModifiers = backgroundBcgModifiers ?? [];
        mFontSize = fontSize;

        // A null color yields the default Color here, since GetColor returns default for a missing
        // value.
        ForegroundColor = mForegroundColor.GetColor();
        ForegroundColorDim = mForegroundColor.GetDimColor();
        BackgroundColor = mBackgroundColor.GetColor();
    }
    
    /// <summary>
    /// Calculates and sets brightness colors/font sizes with the given ERAM display settings.
    /// </summary>
    /// <param name="displaySettings">The <see cref="EramDisplaySettings" />.</param>
    public void Calculate(EramDisplaySettings displaySettings)
    {
        // Calculate brightness colors with brightness and brightness modifiers
        ForegroundColor = RenderUtils.ApplyColorBrightness(mForegroundColor.GetColor(), CalculateBrightness(displaySettings, mForegroundBcg, mForegroundBcgModifiers, false));
        // Uses the system brightness group instead of the style's own group, but still applies the
        // foreground modifiers.
        ForegroundColorSystemBrightness = RenderUtils.ApplyColorBrightness(mForegroundColor.GetColor(), CalculateBrightness(displaySettings, Bcg.SystemBrightness, mForegroundBcgModifiers, false));
        // The dim color is also scaled by system brightness, not by the foreground group.
        ForegroundColorDim = RenderUtils.ApplyColorBrightness(mForegroundColor.GetDimColor(), CalculateBrightness(displaySettings, Bcg.SystemBrightness, mForegroundBcgModifiers, false));
        // Passing true makes a Bcg.Derived background read DerivedBackgroundBrightness.
        BackgroundColor = RenderUtils.ApplyColorBrightness(mBackgroundColor.GetColor(), CalculateBrightness(displaySettings, mBackgroundBcg, mBackgroundBcgModifiers, true));
        
        // Calculate font size with font size setting
        int fontSize = DerivedFontSize;
        // If mFontSize is null, fontSize keeps the DerivedFontSize value set just above.
        if (mFontSize == Crc.Ui.Displays.Eram.Styles.FontSize.Derived)
        {
            fontSize = DerivedFontSize;
        }
        else if (mFontSize is not null)
        {
            // Fixed sizes such as Banner (5) win over any setting.
            int? constant = mFontSize.Value.GetConstantValue();
            if (constant.HasValue)
            {
                fontSize = (int)constant;
            }
            else if (mFontSize == Crc.Ui.Displays.Eram.Styles.FontSize.Line4) // Special case
            {
                // Line4 is an offset on the Fdb size: Fdb 2 plus Line4 1 gives 3.
                fontSize = displaySettings.FontSizes[Crc.Ui.Displays.Eram.Styles.FontSize.Fdb] +
                           displaySettings.FontSizes[Crc.Ui.Displays.Eram.Styles.FontSize.Line4];
            }
            else if (mFontSize == Crc.Ui.Displays.Eram.Styles.FontSize.Portal) // Special case
            {
                fontSize = displaySettings.FontSizes[Crc.Ui.Displays.Eram.Styles.FontSize.Fdb] +
                           displaySettings.FontSizes[Crc.Ui.Displays.Eram.Styles.FontSize.Portal];
            }
            else
            {
                // Other categories read their size straight from the settings, so the key must
                // exist in FontSizes.
                fontSize = displaySettings.FontSizes[(FontSize)mFontSize];
            }
        }
        // Sums such as Fdb plus Line4 can leave the range, so the result is limited to 0 through
        // 8.
        FontSize = fontSize.Clamp(MIN_FONT_SIZE, MAX_FONT_SIZE);
    }

    /// <summary>
    /// Calculates brightness with the given ERAM display settings, brightness group, and brightness modifiers.
    /// </summary>
    /// <param name="displaySettings">The <see cref="EramDisplaySettings" />.</param>
    /// <param name="brightnessGroup">The <see cref="Bcg" />.</param>
    /// <param name="bcgModifiers">The list of <see cref="BcgModifier" />.</param>
    /// <param name="isBackground">Whether or not this is a background brightness.</param>
    /// <returns>The calculated brightness.</returns>
    private int CalculateBrightness(EramDisplaySettings displaySettings, Bcg? brightnessGroup, List<BcgModifier> bcgModifiers, bool isBackground)
    {
        int brightness = CalculateBrightness(displaySettings, brightnessGroup, isBackground);
        // Modifiers apply in list order, and Dwell scales by the running total, so reordering
        // changes the result.
        foreach (BcgModifier bcgModifier in bcgModifiers)
        {
            if (bcgModifier == BcgModifier.Dwell)
            {
                // Dwell closes part of the gap to 100: at brightness 49 with setting 10, 10/20 ×
                // 51 = 25.5, which Math.Round takes to 26 (to even), giving 75.
                brightness += (int)Math.Round(displaySettings.BcgModifiers[bcgModifier] / 20.0 * (100 - brightness));
            }
            else
            {
                // A modifier with a constant adds that fixed amount; otherwise its value comes
                // from the settings.
                int? bcgModifierConstant = bcgModifier.GetConstantValue();
                if (bcgModifierConstant.HasValue)
                {
                    int constant = (int)bcgModifierConstant;
                    brightness += constant;
                }
                else
                {
                    brightness += displaySettings.BcgModifiers[bcgModifier];
                }
            }
        }
        
        // Additions can exceed 100 or fall below 0, so the total is clamped to the 0–100 range.
        return brightness.Clamp(0, 100);
    }
    
    private int CalculateBrightness(EramDisplaySettings displaySettings, Bcg? brightnessGroup, bool isBackground)
    {
        // Scale factor from 0.66 to 1.0: system brightness 50 gives (66 + 17) / 100 = 0.83.
        double lowestBrightness = (BACKLIGHT_MIN + (displaySettings.Bcgs[Bcg.SystemBrightness] / 100.0 * (100 - BACKLIGHT_MIN))) / 100.0;
        int bcgAmount;
        if (brightnessGroup == Bcg.Derived)
        {
            bcgAmount = isBackground
                ? DerivedBackgroundBrightness
                : DerivedBrightness;
        }
        else if (brightnessGroup is null || brightnessGroup == Bcg.SystemBrightness)
        {
            // No group, or the system group itself, means full strength, so only the system scale
            // factor applies.
            bcgAmount = 100;
        }
        else
        {
            // The group's value must be present in the Bcgs settings.
            bcgAmount = displaySettings.Bcgs[brightnessGroup.Value];
        }
        // The cast truncates: 60 × 0.83 = 49.8 becomes 49.
        return (int)(bcgAmount * lowestBrightness);
    }
}
