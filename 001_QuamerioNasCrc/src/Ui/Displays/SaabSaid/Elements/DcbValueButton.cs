using System.Drawing;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Windows;

namespace Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Elements;

/// <summary>
/// A button that has an associated value to show within one of its lines when pressed.
/// </summary>
public class DcbValueButton : DcbButton
{
    public DcbValueButton(DcbFunction function, List<string> lines, bool showValue, SaabSaidDisplayContext displayContext, SaabSaidWindow window)
        : base(function, lines, displayContext, window)
    {
        ShowValue = showValue;
    }

    /// <summary>
    /// The number value for this button.
    /// </summary>
    public int Value { get; set; }

    /// <summary>
    /// Whether the value should be shown along with the other text.
    /// </summary>
    public bool ShowValue { get; set; }

    /// <inheritdoc />
    protected override void RenderText(double z, int fontSize, int brightness, Color? colorOverride = null)
    {
        if (ShowValue)
        {
            // A non-numeric second line is a caption, so the value goes on the third line.
            if (Lines.Count > 1 && !int.TryParse(Lines[1], out _))
            {
                // The display uses 'Gnd'/'Air'/etc. on line 2, and then the value on line 3.
                if (Lines.Count < 3)
                {
                    // The value is added only when the line is missing, so repeated renders
                    // rewrite it instead of growing Lines.
                    Lines.Add(Value.ToString());
                }
                else
                {
                    Lines[2] = Value.ToString();
                }
            }
            else if (Lines.Count < 2)
            {
                // The display replaces other lines with the value.
                Lines.Add(Value.ToString());
            }
            else
            {
                // A numeric second line is an earlier value, so it is overwritten in place.
                Lines[1] = Value.ToString();
            }
        }

        // Lines is changed in place before the base draws it, and it keeps the last value even
        // after ShowValue turns false.
        base.RenderText(z, fontSize, brightness, colorOverride);
    }
}
