/*
 * Formats a frequency by dropping its last three digits and putting a dot after the first three,
 * so 118500000 becomes 118.500.
 */
namespace Quamerio.Nas.Crc.Ui.Formatting;

public static class FrequencyFormatter
{
    public static string Format(int frequency)
    {
        var frequencyString = frequency.ToString();

        if (frequencyString.Length < 2)
        {
            return frequencyString;
        }

        return frequencyString[..^3].Insert(3, ".");
    }
}
