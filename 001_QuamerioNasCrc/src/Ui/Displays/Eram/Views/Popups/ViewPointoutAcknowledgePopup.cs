/*
 * Shows the point-outs on one flight's track that involve our sector and are not R-side cleared,
 * as a "P" followed by one sector label per point-out, five to a row. A PointoutsViewRequested
 * event stores the data block, clears the cached labels, places the popup from the dwell box and
 * flags a cursor move. Each Render then rebuilds the rows from the live track, and hides the popup
 * if the sector, data block, track or any matching point-out is missing. Labels are cached by
 * point-out id across renders and pruned when their point-out disappears. Key and mouse handlers
 * close the popup or route picks to the close area and labels.
 */
using System.Drawing;
using System.Linq;
using Avalonia.Input;
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.NasData;
using Quamerio.Nas.Crc.Sessions;
using Quamerio.Nas.Crc.Ui.Displays.Eram.DataBlocks;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Input;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Styles;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Tracks;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components.Attributes;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components.HeaderElements;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components.TextElements;
using Quamerio.Nas.Crc.Utils;
using Quamerio.Nas.Messaging.Entities;
using IInputManager = Quamerio.Nas.Crc.Ui.Displays.Eram.Input.IInputManager;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Popups;

public class ViewPointoutAcknowledgePopup : LocatedViewBase, IDisposable, IEramInputSink
{
    private Style BodyStyle => mStyles.PointOutAcknowledgePopUpBodyWithAcknowledgedEmphasis;
    protected override DisplayPrecedenceManager.DisplayPrecedence DisplayPrecedence => DisplayPrecedenceManager.DisplayPrecedence.DataBlockMenus;
    private bool mIsDisposed;

    private const int BORDER_WIDTH = 1;
    private const int TEXT_Y_PADDING = 1;
    /// <summary>
    /// Once the last row holds this many labels a new row is started, so seven point-outs give a
    /// row of 5 and a row of 2.
    /// </summary>
    private const int ACK_INDICATORS_PER_ROW = 5;
    private const PickPrecedenceManager.PickPrecedence PICK_PRECEDENCE = PickPrecedenceManager.PickPrecedence.DataBlockMenus;

    private Fdb? mFdb;
    private SectorSpec? mOurSector;
    /// <summary>
    /// Set by each view request and cleared after the first render that gets past all the hide
    /// checks, so the cursor is moved once per request.
    /// </summary>
    private bool mRepositionCursor;

    private readonly Header mTitle;
    private readonly ClosePickArea mClosePickArea;
    private readonly Column mAckIndicatorsColumn;
    private readonly Text mPText;
    /// <summary>
    /// Label cache keyed by point-out id, cleared on each view request and pruned in
    /// BuildAckIndicators, so a label's pick action and hover state survive re-renders.
    /// </summary>
    private readonly Dictionary<string, Text> mAckIndicators = new();

    private readonly ISessionManager mSessionManager;
    private readonly ITrackRepository mTrackRepository;
    private readonly IArtccRepository mArtccRepository;
    private readonly IInputManager mInputManager;

    public ViewPointoutAcknowledgePopup(EramDisplayContext displayContext, ISessionManager sessionManager,
        ITrackRepository trackRepository, IStyleManager styleManager, IArtccRepository artccRepository,
        IInputManager inputManager) : base(displayContext, styleManager, new Column())
    {
        mSessionManager = sessionManager;
        mTrackRepository = trackRepository;
        mArtccRepository = artccRepository;
        mInputManager = inputManager;

        var headerRow = new HeaderRow();
        mTitle = new Header(mStyles.PointOutAcknowledgePopUpTitle, mStyles.PointOutAcknowledgePopUpBodyBorder);
        // The close area's action only hides the popup; the event registration stays in place
        // until Dispose.
        mClosePickArea = new ClosePickArea(mStyles.PointOutAcknowledgePopUpClosePickArea, mStyles.PointOutAcknowledgePopUpBodyBorder, mStyles.PointOutAcknowledgePopUpClosePickAreaCursorEmphasis, _ => IsVisible = false);
        headerRow.Children.Add(mTitle);
        headerRow.Children.Add(mClosePickArea);
        mRoot.Children.Add(headerRow);

        var containerRow = new Row
        {
            Padding = new Padding(1, 0.5, 1, 0.5, BodyStyle),
            Border = new Border(BORDER_WIDTH, mStyles.PointOutAcknowledgePopUpBodyBorder),
            Style = BodyStyle
        };
        mRoot.Children.Add(containerRow);

        // This default style is replaced on every render by the one GetPStyle picks.
        mPText = new Text("P", BodyStyle);
        containerRow.Children.Add(mPText);
        mAckIndicatorsColumn = new Column { Gap = 2 };
        containerRow.Children.Add(mAckIndicatorsColumn);

        EventBus.Register(this, EventScope);
    }

    public void HandleEvent(PointoutsViewRequested evt)
    {
        mFdb = evt.Fdb.Fdb;
        // Cleared so labels built for a previous flight, whose pick actions captured that flight's
        // track, are not reused.
        mAckIndicators.Clear();
        mTitle.SetText(mFdb.AircraftId);

        GetStandardLocationOptions(evt.Fdb.DwellBoxBounds);
        mRepositionCursor = true;

        IsVisible = true;
    }

    public override void Render()
    {
        if (!IsVisible)
            return;

        // Every render re-checks sector, data block, track and point-outs, and hides the popup as
        // soon as one is missing.
        var ourSector = mSessionManager.GetEramSector();

        if (ourSector is null)
        {
            IsVisible = false;
            return;
        }

        mOurSector = ourSector;

        if (mFdb == null)
        {
            IsVisible = false;
            return;
        }

        var track = mTrackRepository.Get(mFdb.AircraftId);
        if (track == null)
        {
            IsVisible = false;
            return;
        }

        var pointouts = track.Pointouts.Where(p => !p.IsRSideCleared && p.Involves(mOurSector)).ToList();
        if (pointouts.Count == 0)
        {
            IsVisible = false;
            return;
        }
        
        // Hides when every remaining point-out is one to our sector that is acknowledged; any
        // point-out from us, or any unacknowledged one, keeps it open.
        if (pointouts.TrueForAll(p => p.IsTo(mOurSector) && p.IsAcknowledged))
        {
            IsVisible = false;
            return;
        }

        mPText.SetAllStyles(GetPStyle(pointouts));
        mAckIndicatorsColumn.Children.Clear();
        // This min-width row is the first label row, not just a spacer: BuildAckIndicators fills
        // it before adding new rows.
        mAckIndicatorsColumn.Children.Add(new Row { MinWidth = new HorizontalMeasurement(15, BodyStyle) });
        BuildAckIndicators(track, pointouts);
        base.Render();

        if (mRepositionCursor)
        {
            // Puts the cursor on the left edge of the close area, vertically centred, converted to
            // screen coordinates.
            GCursor.Position = Engine.PointToScreen(new Point(mClosePickArea.BorderArea.Left, mClosePickArea.BorderArea.GetCenter().Y));
            mRepositionCursor = false;
        }
    }

    /// <summary>
    /// Priority order: any unacknowledged point-out from us wins, then any unacknowledged one to
    /// us, otherwise the acknowledged style.
    /// </summary>
    private Style GetPStyle(List<EramPointout> pointouts)
    {
        if (pointouts.Exists(p => p.IsFrom(mOurSector) && !p.IsAcknowledged))
            return mStyles.PointOutAcknowledgePopUpBodyWithInitiatorEmphasis;
        if (pointouts.Exists(p => p.IsTo(mOurSector) && !p.IsAcknowledged))
            return mStyles.PointOutAcknowledgePopUpBodyWithReceiverEmphasis;

        return mStyles.PointOutAcknowledgePopUpBodyWithAcknowledgedEmphasis;
    }

    /// <summary>
    /// Returns the normal style and the cursor-selection style; acknowledgement is checked before
    /// direction, so an acknowledged point-out from us still gets the acknowledged pair.
    /// </summary>
    private (Style, Style) GetAckIndicatorStyles(EramPointout pointout)
    {
        if (pointout.IsAcknowledged)
            return (mStyles.PointOutAcknowledgePopUpBodyWithAcknowledgedEmphasis, mStyles.PointOutAcknowledgePopUpBodyWithAcknowledgedCursorSelectionEmphasis);

        if (pointout.IsFrom(mOurSector))
            return (mStyles.PointOutAcknowledgePopUpBodyWithInitiatorEmphasis, mStyles.PointOutAcknowledgePopUpBodyWithInitiatorCursorSelectionEmphasis);

        return (mStyles.PointOutAcknowledgePopUpBodyWithReceiverEmphasis, mStyles.PointOutAcknowledgePopUpBodyWithReceiverCursorSelectionEmphasis);
    }

    private void BuildAckIndicators(Track track, List<EramPointout> pointouts)
    {
        foreach (var pointout in pointouts)
        {
            var lastAckRow = mAckIndicatorsColumn.Children[^1];
            
            if (lastAckRow.Children.Count == ACK_INDICATORS_PER_ROW)
            {
                lastAckRow = new Row();
                mAckIndicatorsColumn.Children.Add(lastAckRow);
            }
            
            lastAckRow.Children.Add(BuildAckIndicator(track, pointout));
        }
        
        // Drops cached labels whose point-out is no longer in this render's list.
        mAckIndicators.RemoveAll((id, _) => !pointouts.Exists(p => p.Id == id));
    }
    
    private Text BuildAckIndicator(Track track, EramPointout pointout)
    {
        var (style, selectionStyle) = GetAckIndicatorStyles(pointout);
        
        // A cached label keeps the text fragment and styles it was created with; only its
        // circumscription settings below are refreshed.
        if (!mAckIndicators.TryGetValue(pointout.Id, out var text))
        {
            var sectorId = GetSectorId(pointout);
            
            text = new Text(new EramTextFragment(sectorId, style, selectionStyle))
            {
                Margin = new Margin(0, 0, 0, TEXT_Y_PADDING, style),
                PickAction = _ => mInputManager.HandlePointoutPicked(track, track.Pointouts.First(p => p.Id == pointout.Id), sectorId)
            };
            
            mAckIndicators.Add(pointout.Id, text);
        }

        text.CircumscriptionStyle = style;
        text.CircumscriptionCursorEmphasisStyle = selectionStyle;
        text.ShowCircumscription = !pointout.IsAcknowledged;
        
        return text;
    }

    private string GetSectorId(EramPointout pointout)
    {
        // The label names the other party: the receiving sector when we initiated, otherwise the
        // initiating one.
        var sector = pointout.IsFrom(mOurSector) ? pointout.To : pointout.From;

        // For inter-facility point-outs the label is the facility's NAS id from the repository
        // followed by the sector id; otherwise it is the sector id alone.
        if (pointout.IsInterFacilityFor(mOurSector!.FacilityId))
            return $"{mArtccRepository.GetNasId(sector.FacilityId)}{sector.SectorId}";
        
        return sector.SectorId;
    }
    
    public bool HandleKeyDown(KeyEventArgs e)
    {
        if (!IsVisible)
            return false;

        // These keys close the popup and return false so other sinks still handle them; any other
        // key is consumed while the popup is visible.
        if (e.Key.IsFunction(e) || e.Key == Key.Enter || e.Key == Key.Escape || e.Key.IsMultifunction(e) ||
            e.Key.IsMsgAck(e))
        {
            IsVisible = false;
            
            return false;
        }

        return true;
    }

    public bool HandleKeyUp(KeyEventArgs e)
    {
        // Key-up and text input are consumed while the popup is visible and passed on otherwise.
        return IsVisible;
    }

    public bool HandleKeyPress(TextInputEventArgs e)
    {
        return IsVisible;
    }

    public bool HandleMouseMove(CRCMouseEventArgs e, PickPrecedenceManager.PickPrecedence precedence, string? id)
    {
        if (!IsVisible)
            return false;
        
        // Only DataBlockMenus and StartInput passes are considered; all other precedences pass
        // through.
        if (precedence is not (PickPrecedenceManager.PickPrecedence.DataBlockMenus or PickPrecedenceManager.PickPrecedence.StartInput))
            return false;

        // Children will override the cursor type when the mouse moves over them even if the popup is deeper
        // in the mouse move stack, so we need to check children first
        if (mClosePickArea.HandleMouseMove(e, precedence))
            return true;
        if (mAckIndicators.Values.Any(i => i.HandleMouseMove(e, precedence)))
            return true;
        
        // In the StartInput pass only the close area and labels can claim the move; the body
        // itself claims moves only in the DataBlockMenus pass.
        if (precedence == PickPrecedenceManager.PickPrecedence.StartInput)
            return false;

        return mViewBoundingBox.Contains(e.Location);
    }

    public bool HandleMouseDown(CRCMouseEventArgs e, PickPrecedenceManager.PickPrecedence precedence, string? id)
    {
        if (!IsVisible)
            return false;

        // A click outside the popup closes it at any precedence and is not consumed, so whatever
        // lies beneath can still take it.
        if (!mRoot.BorderArea.Contains(e.Location))
        {
            IsVisible = false;
            return false;
        }
        
        if (precedence != PickPrecedenceManager.PickPrecedence.DataBlockMenus)
            return false;

        // Other buttons inside the popup are consumed without any action.
        if (!e.Button.IsTbpOrTbe())
            return true;

        if (mClosePickArea.HandleMouseDown(e))
            return true;
        if (mAckIndicators.Values.Any(i => i.HandleMouseDown(e)))
            return true;

        // A valid button on the body but off the close area and every label requests the
        // invalid-selection cursor.
        EventBus.Publish(this, new EramCursorChangeRequested(CursorType.InvalidSelection), EventScope);

        return true;
    }

    /// <summary>
    /// Guarded by mIsDisposed so repeated calls do nothing; the event bus is left only when called
    /// with disposing true.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (mIsDisposed)
        {
            return;
        }

        if (disposing)
        {
            EventBus.Unregister(this);
        }

        mIsDisposed = true;
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
