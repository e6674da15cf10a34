/*
 * Holds the scroll state shared by every scrollable view and the step that reconciles it;
 * subclasses decide how one scroll moves TopLine and how TopLine is kept in range. Scroll and
 * SetTopLine change TopLine and mark a pending update. QueryScrollStateChanged, called with the
 * current line counts, adjusts TopLine, stores the counts and reports whether anything changed
 * since the previous query. A refused scroll publishes an invalid-selection cursor request in the
 * manager's event scope and cancels auto repeat.
 */
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Input;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Scroll
{
    public abstract class BaseScrollManager : IScrollManager
    {
        /// <summary>
        /// These fields hold the values passed to the last QueryScrollStateChanged call, and the
        /// subclasses' enable checks read them. Until the first query they are zero or false.
        /// </summary>
        protected int mMaxDisplayedLines;
        protected bool mUnlimitedLines;
        protected int mTotalLines;
        protected int mEventScope;
        /// <summary>
        /// Set by SetTopLine and by each accepted Scroll, so the next query reports a change even
        /// when the counts are the same.
        /// </summary>
        protected bool mPendingStateUpdate;

        public abstract bool ScrollIsEnabled { get; }
        public abstract bool ScrollUpIsEnabled { get; }
        public abstract bool ScrollDownIsEnabled { get; }

        protected abstract void InternalScroll(bool down);
        protected abstract int AdjustTopLine(int totalLines, int maxDisplayedLines, bool unlimitedLines);

        protected BaseScrollManager(int eventScope)
        {
            mEventScope = eventScope;
        }

        public int TopLine { get; protected set; }

        public void SetTopLine(int newTopLine)
        {
            TopLine = newTopLine;
            mPendingStateUpdate = true;
        }

        public void ScrollToTop()
        {
            SetTopLine(0);
        }

        public void Scroll(bool down)
        {
            // Because && binds tighter than ||, this reads as "moving down while down is disabled,
            // or moving up while up is disabled".
            if (down && !ScrollDownIsEnabled || !down && !ScrollUpIsEnabled)
            {
                EventBus.Publish(this, new EramCursorChangeRequested(CursorType.InvalidSelection), mEventScope);
                // Unlike the cursor request, this event is published without the manager's event
                // scope.
                EventBus.Publish(this, AutoRepeatCanceled.Instance);
                return;
            }

            InternalScroll(down);
            mPendingStateUpdate = true;
        }

        public virtual bool QueryScrollStateChanged(int totalLines, int maxDisplayedLines, bool unlimitedLines = false)
        {
            // With unlimited lines the top is forced to 0 and AdjustTopLine is not called.
            var adjustedTopLine = unlimitedLines
                ? 0
                : AdjustTopLine(totalLines, maxDisplayedLines, unlimitedLines);

            // The comparison is made against the stored values before they are overwritten below,
            // so the result describes the change since the previous call.
            var hasStateChanged = mPendingStateUpdate
                                  || mTotalLines != totalLines
                                  || mMaxDisplayedLines != maxDisplayedLines
                                  || mUnlimitedLines != unlimitedLines
                                  || TopLine != adjustedTopLine;

            mTotalLines = totalLines;
            mMaxDisplayedLines = maxDisplayedLines;
            mUnlimitedLines = unlimitedLines;
            TopLine = adjustedTopLine;
            mPendingStateUpdate = false;

            return hasStateChanged;
        }

        public static void GetTopEntry(List<int> entries, int topLine, out int topEntryIndex, out int topEntryLine)
        {
            topEntryIndex = 0;
            topEntryLine = 0;

            var lineOffset = 0;
            for (var entryIndex = 0; entryIndex < entries.Count; entryIndex++)
            {
                lineOffset += entries[entryIndex];
                if (lineOffset <= topLine)
                {
                    continue;
                }

                topEntryIndex = entryIndex;
                topEntryLine = entries[entryIndex] - (lineOffset - topLine);
                break;
            }
        }
    }
}
