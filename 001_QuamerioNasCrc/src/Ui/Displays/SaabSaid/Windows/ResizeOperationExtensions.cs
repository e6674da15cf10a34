/*
 * Classifies ResizeOperation values. The first three methods sort an operation into corners,
 * top/bottom edges or left/right edges. IsPositiveDirection is true for Right, Bottom, BottomRight
 * and the mixed corners TopRight and BottomLeft, and false for Top, Left, TopLeft and any other
 * value.
 */
namespace Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Windows;

public static class ResizeOperationExtensions
{
    public static bool IsCorner(this ResizeOperation operation)
    {
        return operation == ResizeOperation.TopLeft
               || operation == ResizeOperation.TopRight
               || operation == ResizeOperation.BottomRight
               || operation == ResizeOperation.BottomLeft;
    }

    public static bool IsVertical(this ResizeOperation operation)
    {
        return operation == ResizeOperation.Top || operation == ResizeOperation.Bottom;
    }

    public static bool IsHorizontal(this ResizeOperation operation)
    {
        return operation == ResizeOperation.Left || operation == ResizeOperation.Right;
    }

    public static bool IsPositiveDirection(this ResizeOperation operation)
    {
        return operation == ResizeOperation.TopRight
               || operation == ResizeOperation.Right
               || operation == ResizeOperation.BottomRight
               || operation == ResizeOperation.Bottom
               || operation == ResizeOperation.BottomLeft;
    }
}
