/*
 * Holds one datablock field's text and a color, which the constructor leaves at default.
 */
using System.Drawing;

namespace Quamerio.Nas.Crc.Ui.Displays.Stars.Elements;

internal struct DatablockFieldValue
{
    public DatablockFieldValue(string inValue)
    {
        color = default;
        value = inValue;
    }
    public string value;
    public Color color;
}
