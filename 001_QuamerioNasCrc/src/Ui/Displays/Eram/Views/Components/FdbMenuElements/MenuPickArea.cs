/*
 * A bordered menu row with a centered label whose background style switches with IsActive and
 * whose border uses the cursor selection emphasis style while hovered.
 */
using System.Drawing;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Styles;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components.Attributes;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components.TextElements;
using Quamerio.Nas.Render.Engine;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components.FdbMenuElements;

public class MenuPickArea : Row
{
    private const int BORDER_WIDTH = 1;

    private readonly Style mActiveStyle;
    private readonly Style mInactiveStyle;

    private readonly Text mLabel;

    private bool mIsActive = false;

    /// <summary>
    /// The left edge of the label's border area at half its height, taken from the label's last
    /// layout.
    /// </summary>
    public Point CursorRepositionLocation => new(mLabel.BorderArea.X, mLabel.BorderArea.Y + mLabel.BorderArea.Height / 2);

    public bool IsActive
    {
        get => mIsActive;
        set => SetIsActive(value);
    }

    private void SetIsActive(bool isActive)
    {
        mIsActive = isActive;

        if (isActive)
        {
            Style = mActiveStyle;
        }
        else
        {
            Style = mInactiveStyle;
        }
    }

    public MenuPickArea(string labelText, IStyleManager styles)
    {
        WidthGrow = 1;
        Margin = new Margin(-1, 0, 0, 0);
        Border = new Border(BORDER_WIDTH, styles.FdbMenuOutlines, styles.FdbMenuCursorSelectionEmphasis);
        mActiveStyle = styles.FdbMenuEmphasisBackground;
        mInactiveStyle = styles.FdbMenuPickAreaBackground;
        Style = mInactiveStyle;
        mLabel = new Text(labelText, mInactiveStyle)
        {
            WidthGrow = 1,
            HorizontalAlignment = HorizontalAlignment.Center
        };
        Children.Add(mLabel);
    }

    /// <summary>
    /// The label always keeps the inactive style, whichever state the row is in.
    /// </summary>
    public void SetLabel(string label) => mLabel.SetText(label, mInactiveStyle);

    public override void InternalRender(Point location, DisplayEngine engine, double zIndex)
    {
        // While hovered the row gets a z-index 0.001 higher than unhovered rows, so it is ordered
        // apart from neighbours that overlap it through the negative top margins.
        ZIndex = IsHovering ? .001 : 0;
        base.InternalRender(location, engine, zIndex + ZIndex);
    }
}
