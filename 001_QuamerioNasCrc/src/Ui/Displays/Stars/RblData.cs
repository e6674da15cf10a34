namespace Quamerio.Nas.Crc.Ui.Displays.Stars;

/// <summary>
/// Holds the two ends of a range/bearing line; ItemB stays null until the second end is given.
/// </summary>
public class RblData
{
    public object ItemA { get; }
    public object ItemB { get; private set; }

    // When STARS RPT > RBL:N:RANGE is used
    public RblData(object itemA)
    {
        ItemA = itemA;
    }

    // When STARS RPT > RBL:n:RANGE:n is used
    public RblData(object itemA, object itemB)
    {
        ItemA = itemA;
        ItemB = itemB;
    }

    /// <summary>
    /// Sets the second end after a one-ended line was built.
    /// </summary>
    public void SetItemB(object itemB)
    {
        ItemB = itemB;
    }
}
