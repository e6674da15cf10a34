/*
 * When ShowValue is set, writes Value as text into Lines before the base layout draws them, so the
 * number appears as one more centered line. Lines is the list passed in and is changed in place,
 * so the caller's list and equality with other buttons shift as Value changes.
 */
using Quamerio.Nas.Crc.Ui.Displays.Asdex.Windows;

namespace Quamerio.Nas.Crc.Ui.Displays.Asdex.Elements;

public class DcbValueButton : DcbButton
{
    public DcbValueButton(
        DcbFunction function,
        List<string> lines,
        bool showValue,
        AsdexDisplayContext displayContext,
        AsdexWindow window)
        : base(function, lines, displayContext, window)
    {
        ShowValue = showValue;
    }

    public int Value { get; set; }

    public bool ShowValue { get; set; }

    protected override void RenderText(double z, int fontSize, int brightness)
    {
        if (ShowValue)
        {
            // A non-numeric second line counts as a second title line, and the value goes in slot
            // 2; otherwise it goes in slot 1. For example, ["RANGE"] gets "12" appended, and
            // ["RANGE","8"] becomes ["RANGE","12"].
            if (Lines.Count > 1 && !int.TryParse(Lines[1], out _))
            {
                if (Lines.Count < 3)
                {
                    Lines.Add($"{Value}");
                }
                else
                {
                    Lines[2] = $"{Value}";
                }
            }
            else if (Lines.Count < 2)
            {
                Lines.Add($"{Value}");
            }
            else
            {
                Lines[1] = $"{Value}";
            }
        }

        base.RenderText(z, fontSize, brightness);
    }
}
