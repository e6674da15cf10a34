/*
 * Draws the coast list: a UTC date and time header followed by one row per coasting, then
 * suspended, then dwell track. It also turns clicks and hovers on the list into paging, expand or
 * collapse, a reposition command, track slews, selection and cursor changes. Render rebuilds every
 * hit rectangle on each call: the whole list, the header, both arrows and one rectangle per drawn
 * row. The mouse handlers test against whatever the last Render stored, so before the first Render
 * every rectangle is empty and nothing is hit. mOffset is a page index that Render clamps;
 * mIsExpanded switches between five rows and as many as fit below the header.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Input;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Input.Commands;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Targets;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Windows;
using Quamerio.Nas.Crc.Utils;
using Quamerio.Nas.Messaging.Entities;
using Quamerio.Nas.Render.Engine;
using Quamerio.Nas.Render.Engine.Renderable.Text;
using Quamerio.Nas.Render.Engine.Utils;

namespace Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Elements;

/// <summary>
/// A display element for the coast list.
/// </summary>
public class WindowElementCoastList : WindowElementListBase, ICursorChanger
{
  private static readonly Color sColorText = Color.FromArgb(0, 248, 0);  // text
  private static readonly Color sColorDwell= Color.White;

  private const int LINE_SPACING = 5;

  private readonly ISaabSaidTrackRepository mTrackRepository;

  /// <summary>
  /// Rebuilt on every Render with one entry per drawn row, pairing the row's rectangle with its
  /// track.
  /// </summary>
  private readonly List<(Rectangle Bounds, SaabSaidTrack Track)> mTrackBounds = [];
  private Rectangle mBounds = Rectangle.Empty;
  private Rectangle mHeaderBounds = Rectangle.Empty;
  private Rectangle mDownArrowBounds = Rectangle.Empty;
  private Rectangle mUpArrowBounds = Rectangle.Empty;

  /// <summary>
  /// Counts pages, not rows: the first row shown is mOffset * maxRows.
  /// </summary>
  private int mOffset;
  private bool mIsExpanded;

  /// <summary>
  /// Creates a new instance of the <see cref="WindowElementCoastList"/> class.
  /// </summary>
  /// <param name="displayContext"></param>
  /// <param name="window"></param>
  /// <param name="trackRepository"></param>
  /// <param name="inputManager"></param>
  /// <param name="windowManager"></param>
  public WindowElementCoastList(
    SaabSaidDisplayContext displayContext,
    Windows.SaabSaidWindow window,
    ISaabSaidTrackRepository trackRepository,
    IInputManager inputManager,
    ISaabSaidWindowManager windowManager)
    : base(displayContext, window, inputManager, windowManager)
  {
    mTrackRepository = trackRepository;
    // Render draws text at this depth plus 0.1 and the arrows at this depth.
    mZCoord = -2;
    CursorPriority = 2;
  }

  /// <inheritdoc />
  public int CursorPriority { get; }

  /// <inheritdoc />
  public override bool HandleMouseDown(CRCMouseEventArgs e)
  {
    var pt = mWindowManager.ScreenToDisplay(GCursor.Position);
    // Claims any press inside the list except a right press.
    return mBounds.Contains(pt) && e.Button != Avalonia.Input.MouseButton.Right;
  }

  /// <inheritdoc />
  public override bool HandleMouseUp(CRCMouseEventArgs e)
  {
    var pt = mWindowManager.ScreenToDisplay(GCursor.Position);
    // Arrows and header are tested with the converted cursor position, but rows are tested with
    // e.Location.
    if (!mBounds.Contains(pt) || e.Button == Avalonia.Input.MouseButton.Right)
      return false;

    if (mDownArrowBounds.Contains(pt))
    {
      // Can step past the last page; the next Render pulls it back.
      mOffset++;
      return true;
    }
    if (mUpArrowBounds.Contains(pt))
    {
      mOffset--;
      return true;
    }
    // Middle click on the header starts a coast reposition only when no command is pending.
    if (e.Button == Avalonia.Input.MouseButton.Middle && mHeaderBounds.Contains(pt) && mInputManager.Command.Type == SaabSaidCommandType.None)
    {
      mInputManager.SetCommand(SaabSaidCommandType.CoastReposition);
      return true;
    }
    // Left click on the header toggles expanded mode unless a list reposition command is active.
    if (e.Button == Avalonia.Input.MouseButton.Left && mHeaderBounds.Contains(pt) && !mInputManager.Command.Type.IsListRpos())
    {
      mIsExpanded = !mIsExpanded;
      return true;
    }
    foreach (var (bounds, track) in mTrackBounds)
    {
      if (bounds.Contains(e.Location))
      {
        // Clicking a row of any status slews to its track.
        mInputManager.HandleIconSlew(track, true, false);
        return true;
      }
    }
    return false;
  }

  /// <inheritdoc />
  public override bool HandleMouseMove(CRCMouseEventArgs e)
  {
    // The base result is ignored; only this list's own bounds decide the return value.
    base.HandleMouseMove(e);

    if (!mBounds.Contains(e.Location))
      return false;

    if (mDownArrowBounds.Contains(e.Location) || mUpArrowBounds.Contains(e.Location))
    {
      mDisplayContext.SelectedIcon = null;
      return true;
    }

    // Only suspended rows become the selected icon on hover, and only that case requests a redraw;
    // any other spot inside the list clears the selection.
    foreach (var (bounds, track) in mTrackBounds.Where(t => t.Track.Status == SaabSaidTrackStatus.Suspended))
    {
      if (bounds.Contains(e.Location))
      {
        mDisplayContext.SelectedIcon = track;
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
      return false;

    if (mDownArrowBounds.Contains(e.Location) || mUpArrowBounds.Contains(e.Location))
      return false;

    // While the command accepts coast list slews, the whole list except the arrows shows the
    // Select cursor; otherwise only suspended rows do.
    if (mInputManager.Command.ProcessOnCoastListSlew)
    {
      if (mWindowManager.CurrentCursorType != CursorType.Select)
        EventBus.Publish(this, new SaabSaidCursorChangeRequested(CursorType.Select), DisplaySettings.EventScope);
      return true;
    }

    foreach (var (bounds, _) in mTrackBounds.Where(t => t.Track.Status == SaabSaidTrackStatus.Suspended))
    {
      if (bounds.Contains(e.Location))
      {
        if (mWindowManager.CurrentCursorType != CursorType.Select)
          EventBus.Publish(this, new SaabSaidCursorChangeRequested(CursorType.Select), DisplaySettings.EventScope);
        return true;
      }
    }

    return false;
  }

  /// <inheritdoc />
  public override void Render()
  {
    // Returning here leaves the bounds from the last drawn frame in place.
    if (!CurrentPrefSet.ShowCoastList)
      return;

    var colorText = RenderUtils.ApplyColorBrightness(sColorText, CurrentPrefSet.ListsBrightness, SaabSaidDisplayContext.MIN_BRIGHTNESS_VALUE);
    var colorDwell = RenderUtils.ApplyColorBrightness(sColorDwell, CurrentPrefSet.ListsBrightness, SaabSaidDisplayContext.MIN_BRIGHTNESS_VALUE);
    var utc = DateTime.UtcNow;

    var coastLocation = CurrentPrefSet.CoastListLocation.GetLocation(mWindowManager.DisplaySize);
    int charSize = CurrentPrefSet.CoastSuspendCharSize;
    var paddedCharSize = Engine.GetCharSize(FontType.EramText, charSize);

    // Create a text block for the time
    List<TextFragment> timebox =
    [
      new TextFragment(utc.ToString("MM/dd/yy", CultureInfo.InvariantCulture).PadLeft(12), colorText, Color.Empty, null, false, true),
      new TextFragment(utc.ToString("HHmm/ss", CultureInfo.InvariantCulture).PadLeft(12), colorText, Color.Empty, null, false, false),
    ];

    Engine.RenderText(new TextBlock(timebox, LINE_SPACING), coastLocation, mZCoord + 0.1, FontType.EramText, charSize, true);
    // Header width is the measured width of the 12-character date line; height is 2.8 padded
    // character heights plus one line spacing.
    mHeaderBounds = new Rectangle(coastLocation, new Size(Engine.MeasureText(timebox[0].Text, FontType.EramText, charSize).Width, (int)(paddedCharSize.Height * 2.8 + LINE_SPACING)));
    mTrackBounds.Clear();

    // Get coasting tracks in TI order
    var coastTracks = mTrackRepository.GetAll().Where(t => t.Status.IsCoasting()).OrderByDescending(t => t.CoastTimeout).ToList();
    // Append suspended tracks
    coastTracks.AddRange(mTrackRepository.GetAll().Where(t => t.Status == SaabSaidTrackStatus.Suspended).OrderByDescending(t => t.CoastTimeout));
    var dwellTracks = mTrackRepository.GetAll().Where(t => t.Status == SaabSaidTrackStatus.Dwell).OrderByDescending(t => t.CoastTimeout);
    coastTracks.AddRange(dwellTracks);

    int y = mHeaderBounds.Y + mHeaderBounds.Height;
    // Expanded mode fits as many rows as the display height allows below the header, e.g. height
    // 1000, y 100, rows 15 tall plus 5 spacing give 900 / 20 = 45 rows; collapsed shows 5.
    int maxRows = mIsExpanded ? (mWindowManager.DisplaySize.Height - y) / (paddedCharSize.Height + LINE_SPACING) : 5;
    // Steps back to the last page that has rows, e.g. 12 tracks, 5 rows, offset 3: 15 >= 12 drops
    // it to 2, and 10 < 12 stops there, showing rows 11 and 12; an empty list ends at 0.
    while (mOffset > 0 && mOffset * maxRows >= coastTracks.Count)
      mOffset--;

    // Every row and the list itself are 15 spaces wide, whatever the row text.
    int width = Engine.MeasureText(new string(' ', 15), FontType.EramText, charSize).Width;
    foreach (var track in coastTracks.Skip(mOffset * maxRows).Take(maxRows))
    {
      // The row shows status letter, coast list id padded to 3, then callsign, else 4-digit beacon
      // code, else "NO DATA", padded to 8.
      var text = $"{GetEntryChar(track)} {track.CoastListId,-3} {(!string.IsNullOrWhiteSpace(track.Callsign) ? track.Callsign : track.BeaconCode?.ToString("0000") ?? "NO DATA"),-8}";
      // Only a suspended row whose aircraft is the selected icon gets the brighter color.
      var textColor = track.AircraftId == mDisplayContext.SelectedIcon?.AircraftId && track.Status == SaabSaidTrackStatus.Suspended ? colorDwell : colorText;
      Engine.RenderText(text, textColor, new Point(coastLocation.X, Convert.ToInt32(y)), mZCoord + 0.1, FontType.EramText, charSize, true);

      var bounds = new Rectangle(coastLocation.X, y, width, paddedCharSize.Height);
      mTrackBounds.Add((bounds, track));
      y += paddedCharSize.Height + LINE_SPACING;
    }
    // Drops the trailing spacing so the list ends at the last row's bottom; with no rows it ends 5
    // pixels above the header's bottom.
    y -= LINE_SPACING;

    mBounds = new Rectangle(coastLocation.X, coastLocation.Y, width, y - coastLocation.Y);

    // down arrow
    mDownArrowBounds = Rectangle.Empty;
    var arrowSize = Engine.GetCharSize(FontType.EramText, 1);
    // Shown when rows remain past this page, e.g. 12 tracks, page 0 of 5 rows: 0 + 5 < 12.
    if (mOffset * maxRows + maxRows < coastTracks.Count)
    {
      var arrowCoords = new Point(coastLocation.X + mBounds.Width - paddedCharSize.Width, y - arrowSize.Height);
      Engine.RenderText(EramChar.DownArrow.ToCharString()!, colorText, arrowCoords, mZCoord, FontType.EramText, 1, true);
      mDownArrowBounds = new Rectangle(arrowCoords, arrowSize);
    }

    // up arrow
    mUpArrowBounds = Rectangle.Empty;
    // Shown on every page but the first, at the top of the rows.
    if (mOffset != 0)
    {
      var arrowCoords = new Point(coastLocation.X + mBounds.Width - paddedCharSize.Width, mHeaderBounds.Y + mHeaderBounds.Height);
      Engine.RenderText(EramChar.UpArrow.ToCharString()!, colorText, arrowCoords, mZCoord, FontType.EramText, 1, true);
      mUpArrowBounds = new Rectangle(arrowCoords, arrowSize);
    }
  }

  /// <summary>
  /// Dwell maps to "D", Suspended to "S", and every other status to "C".
  /// </summary>
  private static string GetEntryChar(SaabSaidTrack track)
  {
    return track.Status switch
    {
      SaabSaidTrackStatus.Dwell => "D",
      SaabSaidTrackStatus.Suspended => "S",
      _ => "C",
    };
  }
}
