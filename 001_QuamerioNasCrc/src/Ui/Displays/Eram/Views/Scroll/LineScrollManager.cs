/*
 * Scroll manager that moves one line per scroll and shows up to mMaxDisplayedLines lines starting
 * at TopLine.
 */
using Quamerio.Nas.Crc.Utils;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Scroll
{
    public class LineScrollManager : BaseScrollManager
    {
        public LineScrollManager(int eventScope)
            : base(eventScope)
        {
        }

        private int DisplayedLines => mMaxDisplayedLines;

        public override bool ScrollIsEnabled => !mUnlimitedLines && mTotalLines > DisplayedLines;
        public override bool ScrollUpIsEnabled => !mUnlimitedLines && TopLine > 0;
        /// <summary>
        /// True while lines remain below the visible window. For example, with total 10 and max 4,
        /// scrolling down is enabled up to top 5 and disabled at top 6.
        /// </summary>
        public override bool ScrollDownIsEnabled => !mUnlimitedLines && TopLine + DisplayedLines < mTotalLines;

        protected override void InternalScroll(bool down)
        {
            if (down)
            {
                // There is no bounds check here because Scroll calls this only after checking the
                // matching enable property.
                TopLine++;
            }
            else
            {
                TopLine--;
            }
        }

        protected override int AdjustTopLine(int totalLines, int maxDisplayedLines, bool unlimitedLines)
        {
            // Keeps the window inside the list. With total 10 and max 4 the top is clamped to
            // 0..6. With total 3 the upper bound is max(0, -1) = 0, so the top is 0.
            return TopLine.Clamp(0, Math.Max(0, totalLines - maxDisplayedLines));
        }
    }
}
