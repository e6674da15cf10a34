/*
 * Draws a fixed-size pick node of WIDTH by HEIGHT, for example 11 by 15, with a one-pixel border
 * that uses the given border and cursor styles. It starts in the not-torn-off style. Calculate
 * runs the base layout first, then fixes the size, so the constants always win over any size the
 * base pass worked out.
 */
using Avalonia.Input;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Input;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Styles;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components.Attributes;
using Quamerio.Nas.Crc.Utils;
using Quamerio.Nas.Render.Engine;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components;

public class TearOffArea : Node
{
    public const int HEIGHT = 15;
    public const int WIDTH = 11;
    public const int BORDER_WIDTH = 1;

    private readonly Style mNotTornOffStyle;
    private readonly Style mTornOffStyle;

    public TearOffArea(Style notTornOffStyle, Style tornOffStyle, Style borderStyle, Style cursorStyle)
    {
        mNotTornOffStyle = notTornOffStyle;
        mTornOffStyle = tornOffStyle;
        Border = new Border(BORDER_WIDTH, borderStyle, cursorStyle);
        Style = mNotTornOffStyle;
    }

    public override void Calculate(DisplayEngine engine)
    {
        base.Calculate(engine);
        CalculateSize(WIDTH, HEIGHT);
    }
}
