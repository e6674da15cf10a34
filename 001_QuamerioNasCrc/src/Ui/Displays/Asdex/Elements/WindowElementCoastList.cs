/*
 * Draws a paged list of coasting, dropped and suspended tracks below a date/time header, and
 * handles clicks and hovering on that list. Render rebuilds every hit rectangle (whole list,
 * header, arrows, per-row bounds) on each pass. The mouse handlers hit-test against the rectangles
 * from the last render. mOffset selects the page and mIsExpanded chooses between five rows and
 * rows that fill the display. Hovering a dropped row sets the display's selected icon, which the
 * next render draws in the dwell color.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using Avalonia.Input;
using IInputManager = Quamerio.Nas.Crc.Ui.Displays.Asdex.Input.IInputManager;
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.Input;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.Input.Commands;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.Targets;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.Windows;
using Quamerio.Nas.Crc.Utils;
using Quamerio.Nas.Messaging.Entities;
using Quamerio.Nas.Render.Engine;
using Quamerio.Nas.Render.Engine.Renderable.Text;

namespace Quamerio.Nas.Crc.Ui.Displays.Asdex.Elements;

public class WindowElementCoastList : WindowElementListBase, ICursorChanger
{
    /// <summary>
    /// Pixel gap between rows; it also enters the expanded row-count calculation.
    /// </summary>
    private const int LINE_SPACING = 5;

    private static readonly Color sColorText = Color.FromArgb(0, 248, 0);
    private static readonly Color sColorDwell = Color.White;
    private readonly IAsdexTrackRepository mTrackRepository;
    /// <summary>
    /// Each rendered row's rectangle paired with its track; cleared and refilled on every Render.
    /// </summary>
    private readonly List<(Rectangle, AsdexTrack)> mTrackBounds = [];

    /// <summary>
    /// Header plus rendered rows; the handlers ignore points outside it.
    /// </summary>
    private Rectangle mBounds = Rectangle.Empty;

    private Rectangle mDownArrowBounds = Rectangle.Empty;

    private Rectangle mHeaderBounds = Rectangle.Empty;
    /// <summary>
    /// False shows five rows per page; true fills the remaining display height.
    /// </summary>
    private bool mIsExpanded;

    /// <summary>
    /// Page index rather than row index; rows start at mOffset * itemCount.
    /// </summary>
    private int mOffset;

    private Rectangle mUpArrowBounds = Rectangle.Empty;

    public WindowElementCoastList(AsdexDisplayContext displayContext, AsdexWindow window, IAsdexTrackRepository trackRepository, IInputManager inputManager, IAsdexWindowManager windowManager)
        : base(displayContext, window, inputManager, windowManager)
    {
        mTrackRepository = trackRepository;
        // Arrows render at this depth and text slightly above it, at +0.1.
        mZCoord = -2d;
        CursorPriority = 2;
    }

    public int CursorPriority { get; }

    public override bool HandleMouseDown(CRCMouseEventArgs e)
    {
        Point clickPos = mWindowManager.ScreenToDisplay(GCursor.Position);
        // Claims presses inside the list for every button except middle, so a middle press is
        // never taken here.
        return mBounds.Contains(clickPos) && e.Button != MouseButton.Middle;
    }

    public override bool HandleMouseUp(CRCMouseEventArgs e)
    {
        Point clickPos = mWindowManager.ScreenToDisplay(GCursor.Position);
        if (!mBounds.Contains(clickPos) || e.Button == MouseButton.Middle)
        {
            return false;
        }

        // Arrows are tested first; their rectangles stay empty when not drawn, so clicking cannot
        // page past the first page, and Render pulls an overshooting offset back.
        if (mDownArrowBounds.Contains(clickPos))
        {
            mOffset++;
            return true;
        }

        if (mUpArrowBounds.Contains(clickPos))
        {
            mOffset--;
            return true;
        }

        // A right click on the header starts a coast-list reposition only when no command is
        // pending, while a left click toggles expansion unless a list reposition is in progress.
        if (e.Button == MouseButton.Right 
            && mHeaderBounds.Contains(clickPos) 
            && mInputManager.Command.Type == AsdexCommandType.None)
        {
            mInputManager!.SetCommand(AsdexCommandType.CoastReposition, null, null, false);
            return true;
        }

        if (e.Button == MouseButton.Left 
            && mHeaderBounds.Contains(clickPos) 
            && !mInputManager.Command.Type.IsListRpos())
        {
            mIsExpanded = !mIsExpanded;
            return true;
        }

        // The first row containing the click slews its track.
        foreach ((Rectangle r, AsdexTrack t) in mTrackBounds)
        {
            if (r.Contains(e.Location))
            {
                mInputManager!.HandleIconSlew(t, true, false);
                return true;
            }
        }

        return false;
    }

    public override bool HandleMouseMove(CRCMouseEventArgs e)
    {
        base.HandleMouseMove(e);

        if (!mBounds.Contains(e.Location))
        {
            return false;
        }

        if (mDownArrowBounds.Contains(e.Location) || mUpArrowBounds.Contains(e.Location))
        {
            mDisplayContext.SelectedIcon = null;
            return true;
        }

        // Only dropped rows highlight; hovering anywhere else in the list clears the selection.
        foreach ((Rectangle r, AsdexTrack t) in mTrackBounds.Where(t => t.Item2.Status == AsdexTrackStatus.Dropped))
        {
            if (r.Contains(e.Location))
            {
                mDisplayContext.SelectedIcon = t;
                // Requests a redraw so the dwell color appears right away.
                EventBus.Publish(this, DisplayUpdateRequested.Instance, DisplaySettings.EventScope);
                return true;
            }
        }

        mDisplayContext.SelectedIcon = null;
        return true;
    }

    bool ICursorChanger.HandleMouseMove(CRCMouseEventArgs e)
    {
        if (!mBounds.Contains(e.Location))
        {
            return false;
        }

        if (mDownArrowBounds.Contains(e.Location) || mUpArrowBounds.Contains(e.Location))
        {
            return false;
        }

        // When the current command acts on coast-list slews, any point in the list outside the
        // arrows gets the select cursor; otherwise only dropped rows do.
        if (mInputManager!.Command.ProcessOnCoastListSlew)
        {
            if (mWindowManager.CurrentCursorType != CursorType.Select)
            {
                EventBus.Publish(
                    this,
                    new AsdexCursorChangeRequested(CursorType.Select),
                    DisplaySettings.EventScope);
            }

            return true;
        }

        foreach ((Rectangle r, _) in mTrackBounds.Where(t => t.Item2.Status == AsdexTrackStatus.Dropped))
        {
            if (r.Contains(e.Location))
            {
                if (mWindowManager.CurrentCursorType != CursorType.Select)
                {
                    EventBus.Publish(
                        this,
                        new AsdexCursorChangeRequested(CursorType.Select),
                        DisplaySettings.EventScope);
                }

                return true;
            }
        }

        return false;
    }

    public override void Render()
    {
        if (!CurrentPrefSet.ShowCoastList)
        {
            return;
        }

        // Both colors are scaled by the lists brightness setting, bounded below by the display
        // minimum.
        Color textColor = Quamerio.Nas.Render.Engine.Utils.RenderUtils.ApplyColorBrightness(sColorText, CurrentPrefSet.ListsBrightness, AsdexDisplayContext.MIN_BRIGHTNESS_VALUE);
        Color dwellColor = Quamerio.Nas.Render.Engine.Utils.RenderUtils.ApplyColorBrightness(sColorDwell, CurrentPrefSet.ListsBrightness, AsdexDisplayContext.MIN_BRIGHTNESS_VALUE);
        DateTime time = DateTime.UtcNow;
        int fontSize = CurrentPrefSet.CoastSuspendCharSize;
        var charSize = Engine.GetCharSize(FontType.Asdex, fontSize);
        var pos = CurrentPrefSet.CoastListLocation.GetLocation(mWindowManager.DisplaySize);
        // Date then time, each right-aligned in 12 characters.
        List<TextFragment> header =
        [
            new TextFragment(time.ToString("MM/dd/yy", CultureInfo.InvariantCulture).PadLeft(12), textColor, default, null, false, true),
            new TextFragment(time.ToString("HHmm/ss", CultureInfo.InvariantCulture).PadLeft(12), textColor, default, null, false, false),
        ];
        Engine.RenderText(new TextBlock(header, 5), pos, mZCoord + 0.1, FontType.Asdex, fontSize, true);

        // Header width is the measured date string; the height of 2.8 character heights plus 5
        // covers both header lines.
        mHeaderBounds = new Rectangle(
            pos,
            new Size(Engine.MeasureText(header[0].Text, FontType.Asdex, fontSize).Width, (int)((charSize.Height * 2.8) + 5)));

        mTrackBounds.Clear();
        // Coasting tracks come first, then dropped, then suspended, and each group is sorted by
        // CoastTimeout from latest to earliest.
        var tracks = mTrackRepository.GetAll()
            .Where(t => t.Status.IsCoasting())
            .OrderByDescending(t => t.CoastTimeout)
            .ToList();
        tracks.AddRange(mTrackRepository.GetAll()
            .Where(t => t.Status == AsdexTrackStatus.Dropped)
            .OrderByDescending(t => t.CoastTimeout));
        tracks.AddRange(
            mTrackRepository.GetAll()
                .Where(t => t.Status == AsdexTrackStatus.Suspended)
                .OrderByDescending(t => t.CoastTimeout));

        int currentY = mHeaderBounds.Y + mHeaderBounds.Height;
        // Expanded rows are the floor of the remaining height per row, e.g. (1000 - 100) / (15 +
        // 5) = 45.
        int itemCount = mIsExpanded
            ? (mWindowManager.DisplaySize.Height - currentY) / (charSize.Height + LINE_SPACING)
            : 5;
        // Steps back pages until the page start lies inside the list, e.g. 12 tracks, 5 rows,
        // offset 3: 15 >= 12 gives 2, and 10 < 12 stops, showing tracks 11 and 12; an empty list
        // resets to 0.
        while ((mOffset > 0) && ((mOffset * itemCount) >= tracks.Count))
        {
            mOffset--;
        }

        // Every row's hit width is fixed at fifteen spaces, regardless of the text drawn.
        int width = Engine.MeasureText(new string(' ', 15), FontType.Asdex, fontSize).Width;
        foreach (AsdexTrack track in tracks
                     .Skip(mOffset * itemCount)
                     .Take(itemCount))
        {
            // Falls back to the beacon code as four digits, then to "NO DATA".
            string callsign = !string.IsNullOrWhiteSpace(track.Callsign)
                ? track.Callsign
                : track.BeaconCode?.ToString("0000") ?? "NO DATA";
            // Left-aligned columns give rows such as "C 7   UAL123  ".
            string text = $"{GetEntryChar(track)} {track.CoastListId,-3} {callsign,-8}";
            // The dwell color applies only to the selected track, and only while it is dropped.
            Color color = track.AircraftId == mDisplayContext.SelectedIcon?.AircraftId
                       && track.Status == AsdexTrackStatus.Dropped
                ? dwellColor
                : textColor;
            Engine.RenderText(text, color, new Point(pos.X, Convert.ToInt32(currentY)), mZCoord + 0.1, FontType.Asdex, fontSize, true);

            var bounds = new Rectangle(pos.X, currentY, width, charSize.Height);
            mTrackBounds.Add((bounds, track));

            currentY += charSize.Height + LINE_SPACING;
        }

        // Removes the gap after the last row so mBounds ends at that row's bottom.
        currentY -= LINE_SPACING;
        mBounds = new Rectangle(pos.X, pos.Y, width, currentY - pos.Y);

        // render down-arrow
        mDownArrowBounds = Rectangle.Empty;
        Size arrowSize = charSize;
        // Drawn at the bottom-right corner, rotated 180 degrees, only when more rows follow this
        // page.
        if (((mOffset * itemCount) + itemCount) < tracks.Count)
        {
            var downArrowPos = new Point(pos.X + mBounds.Width - charSize.Width, currentY - arrowSize.Height);
            Engine.RenderTriangle(new RectangleF(downArrowPos, arrowSize), mZCoord, textColor, 180);
            mDownArrowBounds = new Rectangle(downArrowPos, arrowSize);
        }

        // render up-arrow
        mUpArrowBounds = Rectangle.Empty;
        if (mOffset != 0)
        {
            // Drawn at the top-right corner just under the header, only when past the first page.
            var upArrowPos = new Point(pos.X + mBounds.Width - charSize.Width, mHeaderBounds.Y + mHeaderBounds.Height);
            Engine.RenderTriangle(new RectangleF(upArrowPos, arrowSize), mZCoord, textColor);
            mUpArrowBounds = new Rectangle(upArrowPos, arrowSize);
        }
    }

    /// <summary>
    /// Suspended tracks are tagged "S" and dwelling (dropped) ones "D"; every other status gets "C".
    /// </summary>
    private static string GetEntryChar(AsdexTrack track) => track.Status switch
    {
        AsdexTrackStatus.Suspended => "S",
        AsdexTrackStatus.Dropped => "D",
        _ => "C"
    };
}
