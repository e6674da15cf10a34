using System.Drawing;

namespace Quamerio.Nas.Crc.Ui.Displays.Stars.Elements;

/// <summary>
/// A data block field whose values take turns over the 12 share phases, two phases each; with no
/// value added it shows its default.
/// </summary>
internal class DatablockField(string defaultValue, Color defaultColor)
{
    private readonly List<DatablockFieldValue> mValues = [];

    public void AddValue(DatablockFieldValue value)
    {
        if (value.color.IsEmpty)
        {
            value.color = defaultColor;
        }

        mValues.Add(value);
    }

    public void AddValue(string value, Color color = default) => AddValue(new DatablockFieldValue(value) { color = color });

    public DatablockFieldValue ValueForSharePhase(int phase) => mValues.Count == 0
        ? new DatablockFieldValue(defaultValue) { color = defaultColor }
        : mValues[(phase - 1) / 2 % mValues.Count];
}
