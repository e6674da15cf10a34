namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Input;

/// <summary>
/// A sector area a shared ERAM keyboard can be switched to, named by one letter.
/// </summary>
public record EramKeyboardSector(char Letter)
{
    public static bool TryGet(char letter, out EramKeyboardSector sector)
    {
        sector = new EramKeyboardSector(char.ToUpperInvariant(letter));
        return char.IsAsciiLetter(letter);
    }

    /// <summary>
    /// The border line that hands control to this area.
    /// </summary>
    public string GetBorderLine() => $"AREA {Letter}";
}
