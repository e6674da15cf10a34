/*
 * Contract for a line-based scroller: callers pass line counts to QueryScrollStateChanged, then
 * read TopLine and the three enabled flags.
 */
namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Scroll;

public interface IScrollManager
{
    bool ScrollIsEnabled { get; }
    bool ScrollUpIsEnabled { get; }
    bool ScrollDownIsEnabled { get; }
    int TopLine { get; }
    void Scroll(bool down);
    bool QueryScrollStateChanged(int totalLines, int maxDisplayedLines, bool unlimitedLines = false);
    void SetTopLine(int newTopLine);
    void ScrollToTop();
}
