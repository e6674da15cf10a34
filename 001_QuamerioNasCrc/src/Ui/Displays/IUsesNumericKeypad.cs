namespace Quamerio.Nas.Crc.Ui.Displays;

/// <summary>
/// A type of display that makes use of the numeric keypad
/// </summary>
public interface IUsesNumericKeypad
{
    /// <summary>
    /// Invert the numeric keypad used for the display
    /// </summary>
    bool? InvertNumericKeypad { get; set; }
}
