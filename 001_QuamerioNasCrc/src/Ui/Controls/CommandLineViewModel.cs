namespace Quamerio.Nas.Crc.Ui.Controls;

/// <summary>
/// The lines entered on a command line, recalled newest first with the up and down keys.
/// </summary>
public class CommandLineViewModel
{
    private readonly List<string> mHistory = [];
    private int mIndex;

    public void Add(string line)
    {
        if (line.Length > 0 && (mHistory.Count == 0 || mHistory[^1] != line))
        {
            mHistory.Add(line);
        }

        mIndex = mHistory.Count;
    }

    public string? Previous() => mHistory.Count == 0 ? null : mHistory[mIndex = Math.Max(mIndex - 1, 0)];

    public string Next()
    {
        mIndex = Math.Min(mIndex + 1, mHistory.Count);
        return mIndex < mHistory.Count ? mHistory[mIndex] : "";
    }
}
