namespace Quamerio.Nas.Crc.Ui.Displays.Asdex.Windows;

/// <summary>
/// Groups resize operations by the cursor they take: corners move both ways, top and bottom move
/// up and down, left and right move sideways.
/// </summary>
public static class ResizeOperationExtensions
{
    public static bool IsCorner(this ResizeOperation operation) =>
        operation is ResizeOperation.TopLeft or ResizeOperation.TopRight or ResizeOperation.BottomRight or ResizeOperation.BottomLeft;

    public static bool IsVertical(this ResizeOperation operation) => operation is ResizeOperation.Top or ResizeOperation.Bottom;

    public static bool IsHorizontal(this ResizeOperation operation) => operation is ResizeOperation.Left or ResizeOperation.Right;
}
