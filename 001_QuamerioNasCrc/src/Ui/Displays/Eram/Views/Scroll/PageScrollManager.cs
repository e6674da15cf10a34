/*
 * Scroll manager that moves by a whole page of mMaxDisplayedLines lines and keeps TopLine inside
 * the list.
 */
using Quamerio.Nas.Crc.Utils;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Scroll
{
    public class PageScrollManager : BaseScrollManager
    {
        public PageScrollManager(int eventScope)
            : base(eventScope)
        {
        }

        private int PageSize => mMaxDisplayedLines;

        public override bool ScrollIsEnabled => !mUnlimitedLines && mTotalLines > PageSize;
        public override bool ScrollUpIsEnabled => !mUnlimitedLines && TopLine > 0;
        public override bool ScrollDownIsEnabled => !mUnlimitedLines && TopLine + PageSize < mTotalLines;

        protected override void InternalScroll(bool down)
        {
            if (down)
            {
                // The last page is aligned to the end of the list, so it can overlap the page
                // before it. For example, with total 12 and page 5, top 0 goes to min(5, 7) = 5
                // and then to min(10, 7) = 7.
                TopLine = Math.Min(TopLine + PageSize, mTotalLines - PageSize);
            }
            else
            {
                // Scrolling up from top 7 with page 5 gives max(2, 0) = 2, and from 2 it gives 0.
                TopLine = Math.Max(TopLine - PageSize, 0);
            }
        }

        protected override int AdjustTopLine(int totalLines, int maxDisplayedLines, bool unlimitedLines)
        {
            // The same clamp as line scrolling is used, so with total 12 and page 5 the top stays
            // within 0..7 after the counts change.
            return TopLine.Clamp(0, Math.Max(0, totalLines - maxDisplayedLines));
        }
    }
}
