/*
 * An increment/decrement pick area whose style comes from a color. The base is built with the
 * style for the default color. SetSelectedColor replaces Style, and the label text picks up the
 * new style the next time SetValue runs.
 */
using Quamerio.Nas.Common;
using System;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components.MenuElements;

public class MenuColorIncDecPickArea : MenuIncDecPickArea
{
    private readonly Func<CrrColor, Styles.Style> mStyleFunction;

    public MenuColorIncDecPickArea(string label, int widthChars, Func<CrrColor, Styles.Style> styleFunction, Styles.Style borderStyle,
        Styles.Style cursorEmphasisStyle, Input.IAutoRepeatManager? autoRepeatManager = null)
        : base(label, widthChars, styleFunction(default), borderStyle, cursorEmphasisStyle, autoRepeatManager)
    {
        mStyleFunction = styleFunction;
    }

    public void SetSelectedColor(CrrColor color)
    {
        // Only the node's Style changes here; the label text keeps its old style until SetValue
        // redraws it.
        Style = mStyleFunction.Invoke(color);
    }
}
