/*
 * A menu row whose text reads as the label followed by a value. A mouse down inside its border
 * invokes PickAction, passing true only for the middle button. The call is made once, or
 * repeatedly through the auto-repeat manager when one was supplied.
 */
using Avalonia.Input;
using System;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Input;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Styles;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components.Attributes;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components.TextElements;
using Quamerio.Nas.Crc.Utils;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components.MenuElements;

public class MenuIncDecPickArea : MenuPickAreaBase
{
    private readonly IAutoRepeatManager mAutoRepeatManager;
    private readonly Text mLabel;
    private readonly string mLabelText;

    public MenuIncDecPickArea(string label, int widthChars, Style style, Style borderStyle, Style cursorEmphasisStyle, IAutoRepeatManager? autoRepeatManager = null) : base(widthChars, style, borderStyle, cursorEmphasisStyle)
    {
        mLabelText = label;
        // This may hold null, and HandleMouseDown checks for that before using it.
        mAutoRepeatManager = autoRepeatManager!;
        mLabel = new Text(mLabelText, style)
        {
            WidthGrow = 1
        };
        Padding = new Padding(0, 0, 0, 0.5, style);
        Children.Add(mLabel);
    }

    public void SetValue(int value)
    {
        SetValue(value.ToString());
    }

    public void SetValue(string value)
    {
        // The text is rebuilt from the original label each time. For example, label "SIZE" with 3
        // gives "SIZE 3", and a later call replaces that text rather than appending to it.
        mLabel.SetText(mLabelText + " " + value, Style);
    }

    public override bool HandleMouseDown(CRCMouseEventArgs e)
    {
        // With no pick action, or with a click outside the border, the click is not consumed.
        if (PickAction == null)
            return false;
        if (!BorderArea.Contains(e.Location))
            return false;
        if (mAutoRepeatManager != null)
        {
            // The closure captures this press's event, so every repeat reports the button of the
            // original press.
            mAutoRepeatManager.StartAutoRepeat(() =>
            {
                PickAction.Invoke(e.Button == MouseButton.Middle);
            }, e.Button);
        }
        else
        {
            PickAction.Invoke(e.Button == MouseButton.Middle);
        }
        return true;
    }
}
