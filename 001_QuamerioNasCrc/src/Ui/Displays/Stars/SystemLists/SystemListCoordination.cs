/*
 * Draws one coordination list, building its own text block instead of using the base line list
 * because each entry gets a color from its status and the blink phase. The list configuration is
 * looked up in the preference set by list id on first render and cached in Config; if no match is
 * found, nothing is drawn. The title is shown while a forced-until time lies ahead, or else by the
 * list's show-title condition. Unsent entries count only when they come from a consolidated TCP,
 * and at most NumberOfEntries counted entries are drawn.
 */
using System.Drawing;
using Quamerio.Nas.Crc.Ui.Displays.Stars.Coordination;
using Quamerio.Nas.Data.Facilities;
using Quamerio.Nas.Messaging.Entities;
using Quamerio.Nas.Render.Engine.Renderable.Text;
using Quamerio.Nas.Render.Engine.Utils;
using Quamerio.Nas.Crc.Ui.Displays.Stars.Elements;

namespace Quamerio.Nas.Crc.Ui.Displays.Stars.SystemLists;

public class SystemListCoordination : SystemList, IDisplayElement
{
    private const int LINE_SPACING = 8;

    /// <summary>
    /// These four colors are recomputed by SetColors on each render from the current brightness and
    /// read by the status switch in the loop.
    /// </summary>
    private Color mColorListMsgUnsent;
    private Color mColorListMsgAck;
    private Color mColorListMsgUnack;
    private Color mColorListMsgUnackCaution;

    private CoordinationList mList;

    public SystemListCoordination(StarsDisplayContext displayContext, CoordinationList list) : base(displayContext)
    {
        mList = list;
    }
    
    private Quamerio.Nas.Common.Tcp OurTcp => mDisplayContext.OurTcp!;
    
    /// <summary>
    /// Once set, Config is kept, so a later change to the preference set's list configurations is
    /// not picked up while it is non-null.
    /// </summary>
    public SystemListConfiguration? Config { get; set; }

    /// <summary>
    /// Set color configuration based on blink state
    /// </summary>
    private void SetColors(bool isBlinkOff)
    {
        mColorListMsgUnsent = RenderUtils.ApplyColorBrightness(StarsDisplay.ColorListText, mBrightness);
        mColorListMsgAck = RenderUtils.ApplyColorBrightness(StarsDisplay.ColorCaution, mBrightness);

        // In the blink-off phase, the unacknowledged colors are dimmed again from the already
        // brightness-scaled colors, so those entries alternate between full and dim across blink
        // phases.
        if (isBlinkOff) {
            mColorListMsgUnack = RenderUtils.ApplyColorBrightness(mColorListMsgUnsent, 25);
            mColorListMsgUnackCaution = RenderUtils.ApplyColorBrightness(mColorListMsgAck, 25);
        }
        else {
            mColorListMsgUnack = mColorListMsgUnsent;
            mColorListMsgUnackCaution = mColorListMsgAck;
        }
    }

    public void Render(bool isBlinkOff)
    {
        mLines.Clear();
        var counter = 0;

        // When no configuration exists for this list id, Render returns before anything is drawn
        // and tries the lookup again next time.
        if (Config is null) {
            if (CurrentPrefSet.ListConfigurations.TryGetValue(mList.StarsListConfiguration.Id, out var config)) {
                Config = config;
            }
            else {
                return;
            }
        }

        var showTitle = false;
        // A forced title stays on until its time passes; it is then cleared so later renders fall
        // back to the show-title condition.
        if (Config.ShowTitleUntil.HasValue) {
            if (Config.ShowTitleUntil.Value >= DateTime.UtcNow) {
                showTitle = true;
            }
            else {
                Config.ShowTitleUntil = null;
            }
        }
        if (!showTitle) {
            // && binds tighter than ||, so AlwaysDisplay needs nothing more, while
            // DisplayIfEntries also needs at least one visible item.
            if (mList.StarsListConfiguration.ShowTitle == StarsListDisplayCondition.AlwaysDisplay ||
                mList.StarsListConfiguration.ShowTitle == StarsListDisplayCondition.DisplayIfEntries && mList.HasVisibleItems())
            {
                showTitle = true;
            }
        }
        mTitle = showTitle ? mList.StarsListConfiguration.Title : "";

        // " AUTO" is added only when a title is shown.
        if (mTitle != "" && mList.AutoAcknowledge) {
            mTitle += "     AUTO";
        }

        mBrightness = CurrentPrefSet.BrightnessLst;

        // don't render if dimmed off
        if (mBrightness <= 0) {
            return;
        }

        var listBlock = new TextBlock(LINE_SPACING);
        // This has to run after mBrightness is set, because every list color is scaled by it.
        SetColors(isBlinkOff);

        // render the title
        if (!string.IsNullOrEmpty(mTitle)) {
            listBlock.AddLine(mTitle,
                RenderUtils.ApplyColorBrightness(StarsDisplay.ColorListTitle, mBrightness));
        }

        // With NumberOfEntries 5 and 8 visible items, a "MORE: 5/8" line goes under the title, but
        // only when ShowMore is enabled.
        if (mList.NumberOfVisibleItems() > mList.StarsListConfiguration.NumberOfEntries && mList.StarsListConfiguration.ShowMore) {
            listBlock.AddLine(
                $"MORE: {mList.StarsListConfiguration.NumberOfEntries}/{mList.NumberOfVisibleItems()}",
                RenderUtils.ApplyColorBrightness(StarsDisplay.ColorListTitle, mBrightness));
        }

        // render the coordination messages
        foreach (var coordination in mList.Items) {
            // Only entries that pass this filter advance the counter, so hidden unsent entries
            // take no slot. Past the limit, the loop keeps going but adds nothing.
            if (coordination.Status != StarsCoordinationStatus.Unsent ||
                mDisplayContext.ConsolidatedTcps.Contains(coordination.OriginTcp)) {
                counter++;

                if (counter <= mList.StarsListConfiguration.NumberOfEntries) {
                    // times
                    var difference = coordination.ExpireTime.Subtract(DateTime.UtcNow);
                    // With 2 minutes 5 seconds left, the time column reads "2:05 ". Once expired
                    // (negative total) it reads "0:00 ". Statuses other than acknowledged, amended
                    // or transfer get five spaces so the columns stay aligned.
                    var seconds = $"{difference.Seconds}".PadLeft(2, '0');
                    var minutes = $"{difference.Minutes}";

                    var time = (coordination.Status == StarsCoordinationStatus.Acknowledged ||
                                coordination.Status == StarsCoordinationStatus.Amended ||
                                coordination.Status == StarsCoordinationStatus.Transfer) ? (( difference.TotalSeconds >= 0) ? $"{minutes}:{seconds} " : "0:00 ") : "     ";

                    // get line number
                    var lineNumberString =
                        coordination.LineNumber == -1 ? "  " : $"{coordination.LineNumber}".PadLeft(2, ' ');

                    var aircraftId = coordination.AircraftId.PadLeft(8, ' ');

                    // "+" marks acknowledged or amended entries, and a recalled entry shows RECALL
                    // in place of its message.
                    var completeMessage =
                        $"{time}{lineNumberString}{(coordination.Status == StarsCoordinationStatus.Acknowledged || coordination.Status == StarsCoordinationStatus.Amended ? "+" : " ")}{aircraftId} {coordination.AircraftType} {coordination.BeaconCode} {coordination.AircraftCategory} {coordination.ExitFix} {(coordination.Status == StarsCoordinationStatus.Recalled ? "RECALL" : coordination.Message)}";

                    // Recalled and transfer entries use the blinking unacknowledged color, and
                    // amended entries use the blinking caution color.
                    var color = coordination.Status switch
                    {
                        StarsCoordinationStatus.Unsent => mColorListMsgUnsent,
                        StarsCoordinationStatus.Unacknowledged => mColorListMsgUnack,
                        StarsCoordinationStatus.Acknowledged => mColorListMsgAck,
                        StarsCoordinationStatus.Recalled => mColorListMsgUnack,
                        StarsCoordinationStatus.Amended => mColorListMsgUnackCaution,
                        StarsCoordinationStatus.Transfer => mColorListMsgUnack,
                        _ => mColorListMsgUnsent
                    };

                    listBlock.AddLine(completeMessage, color);
                }
            }
        }

        var textSize = mDisplayContext.Engine.MeasureText(listBlock, FontType.Stars, CurrentPrefSet.CharSizeLists);
        // The anchor comes from the cached list configuration, not from a fixed preference-set
        // location.
        var calculatedLocation = AnchoredDisplayElementHelper.GetRenderLocation(Config.Location, textSize, mDisplayContext);
        
        mDisplayContext.Engine.RenderText(listBlock, calculatedLocation, mZCoord, FontType.Stars, CurrentPrefSet.CharSizeLists);
    }
}
