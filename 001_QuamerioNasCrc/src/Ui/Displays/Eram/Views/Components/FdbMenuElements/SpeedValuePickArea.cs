using System;
using System.Drawing;
using System.Linq;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Styles;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components.Attributes;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components.TextElements;
using Quamerio.Nas.Crc.Utils;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components.FdbMenuElements;
/// <summary>
/// Represents an area that can be picked to set the speed value in the menu.
/// </summary>
public class SpeedValuePickArea : Row
{
    private readonly string mSpeedString;
    private readonly Styles.Style mStyle;
    private readonly Text mSpeedText;

    /// <summary>
    /// Whether or not this speed value is currently selected.
    /// </summary>
    public bool IsSelected { get; }

    /// <summary>
    /// The speed value.
    /// </summary>
    public int Speed { get; }

    /// <summary>
    /// Whether or not this speed is expressed as a mach number.
    /// </summary>
    public bool IsMach { get; }

    /// <summary>
    /// The effective cursor location to move the HOST cursor to from the scratchpad side.
    /// </summary>
    public Point CursorRepositionLocation => mSpeedText.BorderArea.GetCenter();

    /// <summary>
    /// Creates a pickable speed value.
    /// </summary>
    /// <param name="speed">The speed or mach number.</param>
    /// <param name="isMach">Whether or not this is a mach value instead of a speed.</param>
    /// <param name="isSelected">Whether or not this speed is currently selected.</param>
    /// <param name="pickAction">The pick action to call when the value is picked.</param>
    /// <param name="styles">The style manager.</param>
    public SpeedValuePickArea(int speed, bool isMach, bool isSelected, Action<string> pickAction, IStyleManager styles)
    {
        IsSelected = isSelected;
        Speed = speed;
        IsMach = isMach;
        if (IsMach)
        {
            // Mach is shown as a dot plus at least two digits, so 5 gives ".05" and 82 gives
            // ".82".
            mSpeedString = $".{Speed:D2}";
        }
        else
        {
            // Pads to at least three digits, so 90 gives "090", while 1200 stays "1200".
            mSpeedString = $"{Speed:D3}";
        }
        mStyle = styles.FdbMenuCurrentValue;
        // The pick callback gets the padded digits without the leading dot, so Mach 5 reports "05"
        // and speed 90 reports "090".
        mSpeedText = new Text(new EramTextFragment(mSpeedString, mStyle, styles.FdbMenuCurrentValue))
        {
            CircumscriptionStyle = styles.FdbMenuEmphasisBackground,
            ShowCircumscription = IsSelected,
            CircumscriptionCursorEmphasisStyle = styles.FdbMenuCursorSelectionEmphasis,
            ZIndex = 0.001,

            PickAction = _ => pickAction(Speed.ToString(IsMach ? "D2" : "D3")),
        };
        Children.Add(mSpeedText);
        Margin = new Margin(0, 0, 0, 3.5, mStyle);
    }

    /// <summary>
    /// Sets the ERAM modifier on the end of the speed value.
    /// </summary>
    /// <param name="modifier">The ERAM modifier to set.</param>
    public void SetModifier(char? modifier)
    {
        // Rebuilt from the unmodified string each time, so a new modifier replaces the old one
        // instead of stacking. A null modifier adds nothing and clears any earlier one.
        mSpeedText.SetText(mSpeedString + modifier, mStyle);
    }
}
