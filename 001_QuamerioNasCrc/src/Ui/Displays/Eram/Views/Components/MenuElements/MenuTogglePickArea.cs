/*
 * A menu pick area with active and inactive forms. Each form has its own label text and style. It
 * starts inactive. SetIsActive swaps the label text, the text style and the node style together,
 * so the border and the label always show the same state. The second constructor passes one label
 * as both forms.
 */
using Quamerio.Nas.Crc.Ui.Displays.Eram.Styles;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components.Attributes;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components.TextElements;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components.MenuElements;

public class MenuTogglePickArea : MenuPickAreaBase
{
    private readonly Style mActiveStyle;
    private readonly Style mInactiveStyle;
    private readonly Text mLabel;
    private readonly string mActiveLabelText;
    private readonly string mInactiveLabelText;

    public MenuTogglePickArea(string activeLabel, string inactiveLabel,
        int widthChars, 
        Style activeStyle, Style inactiveStyle, 
        Style borderStyle, Style cursorEmphasisStyle,
        bool centered = false) : base(widthChars, inactiveStyle, borderStyle, cursorEmphasisStyle)
    {
        mActiveStyle = activeStyle;
        mInactiveStyle = inactiveStyle;
        // Starts inactive; the active form shows only after SetIsActive(true) is called.
        Style = mInactiveStyle;
        mActiveLabelText = activeLabel;
        mInactiveLabelText = inactiveLabel;
        mLabel = new Text(mInactiveLabelText, mInactiveStyle)
        {
            WidthGrow = 1
        };
        // A centred label is aligned in the middle. Otherwise it gets half a character of padding,
        // measured in the active style.
        if (centered)
        {
            mLabel.HorizontalAlignment = HorizontalAlignment.Center;
        }
        else
        {
            Padding = new Padding(0, 0, 0, 0.5, mActiveStyle);
        }
        Children.Add(mLabel);
    }

    // If the active and inactive labels are the same, you can use this constructor.
    public MenuTogglePickArea(string label, int widthChars,
        Style activeStyle, Style inactiveStyle,
        Style borderStyle, Style cursorEmphasisStyle,
        bool centered = false) : this(label, label, widthChars, activeStyle, inactiveStyle, borderStyle, cursorEmphasisStyle, centered)
    {

    }

    /// <summary>
    /// Each call sets the state outright rather than flipping it, so repeating a call with the same
    /// value leaves the display unchanged.
    /// </summary>
    public void SetIsActive(bool isActive)
    {
        if (isActive)
        {
            // The text style and the node style are set from the same field, so the label and the
            // border match.
            mLabel.SetText(mActiveLabelText, mActiveStyle);
            Style = mActiveStyle;
        }
        else
        {
            mLabel.SetText(mInactiveLabelText, mInactiveStyle);
            Style = mInactiveStyle;
        }
    }
}
