/*
 * Layout enums for view components: visibility, anchor corner, position mode and alignment. An
 * unset field of any of these types holds the enum's first member, since that member is numbered
 * zero.
 */
namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components
{
    public enum Visibility
    {
        Visible, Hidden, Collapsed
    }

    public enum Anchor
    {
        TopLeft, TopRight, BottomRight, BottomLeft
    }

    public enum Position
    {
        Absolute, Relative
    }

    public enum HorizontalAlignment
    {
        Left, Center, Right
    }

    public enum VerticalAlignment
    {
        Top, Center, Bottom
    }
}
