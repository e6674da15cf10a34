namespace Quamerio.Nas.Common;

/// <summary>
/// Special characters of the en-route display fonts, by the code point each is drawn from.
/// </summary>
public enum EramChar
{
    PickPoint = 0x25C6,
    Up = 0x2191,
    Down = 0x2193,
    UpArrow = 0x25B4,
    DownArrow = 0x25BE,
    UpArrowWithBox = 0x2B71,
    DownArrowWithBox = 0x2B73,
    UpTriangle = 0x25B2,
    DownTriangle = 0x25BC,
    UpDownArrow = 0x2195,
    NoEscClimbArrow = 0x21E1,
    NoEscDescendArrow = 0x21E3,
    Delta = 0x0394,
    CheckMark_Period = 0x2713,
    XMark_ExclamationMark = 0x2717,
    Backtick = '`',
    Tilde = '~',
    OpenBracket = '[',
    CloseBracket = ']',
    ARTCC_BOUNDARY_LEFT = 0x2039,
    ARTCC_BOUNDARY_RIGHT = 0x203A,
    SECTOR_SYMBOL_1 = 0x2460,
}

public static class EramCharExtensions
{
    public static char ToChar(this EramChar c) => (char)c;

    public static string ToCharString(this EramChar c) => ((char)c).ToString();
}
