/*
 * Scroll manager whose visible range is a top and a bottom line. The caller sets that range
 * through SetVisibleLines, and scrolling moves it a page at a time from those bounds.
 * AdjustTopLine returns TopLine unchanged, so the base query never clamps it, and this class
 * restores both lines after the base call.
 */
namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Scroll
{
    public class CustomScrollManager : BaseScrollManager
    {
        public CustomScrollManager(int eventScope)
            : base(eventScope)
        {
        }

        /// <summary>
        /// The count is inclusive, so top 3 and bottom 7 give 5 lines.
        /// </summary>
        private int DisplayedLines => BottomLine - TopLine + 1;
        public int BottomLine { get; private set; }

        public override bool ScrollIsEnabled => !mUnlimitedLines && mTotalLines > DisplayedLines;
        public override bool ScrollUpIsEnabled => !mUnlimitedLines && TopLine > 0;
        public override bool ScrollDownIsEnabled => !mUnlimitedLines && BottomLine < mTotalLines - 1;

        protected override void InternalScroll(bool down)
        {
            if (down)
            {
                // The next page starts after the current bottom line, but never so late that fewer
                // than max lines would be left. For example, with total 20 and max 5, top 0 and
                // bottom 4 become 5 and 9. Top 14 and bottom 18 become top min(19, 15) = 15 and
                // bottom 19.
                TopLine = Math.Min(BottomLine + 1, mTotalLines - mMaxDisplayedLines);
                BottomLine = TopLine + mMaxDisplayedLines - 1;
            }
            else
            {
                // This mirrors scrolling down: the new bottom is the line before the current top,
                // and it is no lower than max - 1. For example, with max 5, top 5 and bottom 9
                // become bottom max(4, 4) = 4 and top 0.
                BottomLine = Math.Max(TopLine - 1, mMaxDisplayedLines - 1);
                TopLine = BottomLine - mMaxDisplayedLines + 1;
            }
        }

        public override bool QueryScrollStateChanged(int totalLines, int maxDisplayedLines, bool unlimitedLines = false)
        {
            // Both lines are captured before the base call because the base overwrites TopLine.
            // They are reapplied afterwards so that BottomLine and TopLine stay paired.
            var adjustedTopLine = TopLine;
            var adjustedBottomLine = BottomLine;

            if (unlimitedLines)
            {
                adjustedTopLine = 0;
                // In unlimited mode the whole list is shown, so the range becomes 0 through
                // totalLines - 1.
                adjustedBottomLine = totalLines - 1;
            }

            var hasStateChanged = base.QueryScrollStateChanged(totalLines, maxDisplayedLines, unlimitedLines);

            TopLine = adjustedTopLine;
            BottomLine = adjustedBottomLine;

            return hasStateChanged;
        }

        protected override int AdjustTopLine(int totalLines, int maxDisplayedLines, bool unlimitedLines)
        {
            return TopLine;
        }

        /// <summary>
        /// This does not set the pending flag, and AdjustTopLine returns TopLine as it is, so a
        /// call to this method alone does not make the next query report a change.
        /// </summary>
        public void SetVisibleLines(int topLine, int bottomLine)
        {
            TopLine = topLine;
            BottomLine = bottomLine;
        }
    }
}
