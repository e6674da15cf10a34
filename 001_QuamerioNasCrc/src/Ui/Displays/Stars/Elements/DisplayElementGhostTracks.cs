/*
 * Draws each ghost track from the repository as an outlined position symbol, an optional leader
 * line and a data block, and hands left clicks on a drawn ghost track to the input manager. Render
 * writes each track's ScreenLocation before drawing, or sets it to null when the track is
 * suppressed, and GetClickedTrack tests clicks against those stored locations, so hit testing
 * follows the last rendered frame. A track whose data block is skipped, because other brightness
 * is zero or no flight plan exists, still gets a location and stays clickable. Data block text
 * comes from the parent track and its flight plan.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using Avalonia.Input;
using IInputManager = Quamerio.Nas.Crc.Ui.Displays.Stars.Input.IInputManager;
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.FlightPlans;
using Quamerio.Nas.Crc.Ui.Displays.Stars.Crda;
using Quamerio.Nas.Crc.Ui.Displays.Stars.Input;
using Quamerio.Nas.Crc.Ui.Displays.Stars.PrefSets;
using Quamerio.Nas.Crc.Ui.Displays.Stars.Settings;
using Quamerio.Nas.Crc.Utils;
using Quamerio.Nas.Data.Facilities;
using LeaderDirection = Quamerio.Nas.Common.LeaderDirection;
using Quamerio.Nas.Render.Engine;
using Quamerio.Nas.Render.Engine.Renderable;
using Quamerio.Nas.Render.Engine.Renderable.Text;
using Quamerio.Nas.Render.Engine.Utils;

namespace Quamerio.Nas.Crc.Ui.Displays.Stars.Elements
{
    public class DisplayElementGhostTracks : IDisplayElement, IInputSink
    {
        /// <summary>
        /// The constructor negates this same constant for mZCoord, so drawing depth and input
        /// priority both follow the ghost track depth.
        /// </summary>
        public int InputPriority => StarsDisplay.Z_DEPTH_GHOST_TRACKS;

        /// <summary>
        /// Pixel gap between data block rows, used both to measure the rows and to build the
        /// TextBlock.
        /// </summary>
        private const int LINE_SPACING = 4;

        /// <summary>
        /// The leader line starts this many pixels out from the track center so it does not run
        /// into the position symbol.
        /// </summary>
        private const int LEADER_LINE_OFFSET = 7;

        /// <summary>
        /// Half the side of the square hit area, so a click counts when it is within 7 pixels of
        /// the center on both X and Y.
        /// </summary>
        private const int TRACK_CLICK_SPOT_RADIUS = 7;

        private static readonly Color sColorOutline = Color.Black;

        private static readonly Color sColorDataBlock = Color.Yellow;

        private readonly double mZCoord;

        private readonly StarsDisplayContext mDisplayContext;

        private readonly IGhostTrackRepository mGhostTrackRepository;

        private readonly IInputManager mInputManager;

        private readonly ICrdaManager mCrdaManager;

        private readonly IFlightPlanRepository mFlightPlanRepository;

        private PrefSet CurrentPrefSet => mDisplayContext.Settings.CurrentPrefSet;

        private DisplayEngine Engine => mDisplayContext.Engine;

        public DisplayElementGhostTracks(StarsDisplayContext displayContext, IGhostTrackRepository ghostTrackRepository, IInputManager inputManager, ICrdaManager crdaManager, IFlightPlanRepository flightPlanRepository)
        {
            mDisplayContext = displayContext;
            mGhostTrackRepository = ghostTrackRepository;
            mInputManager = inputManager;
            mCrdaManager = crdaManager;
            mFlightPlanRepository = flightPlanRepository;
            mZCoord = InputPriority * -1;
        }

        public void Render()
        {
            foreach (GhostTrack track in mGhostTrackRepository.GetAll())
            {
                if (track.IsSuppressed)
                {
                    // A null location makes GetClickedTrack skip this track.
                    track.ScreenLocation = null;
                    continue;
                }

                track.ScreenLocation = Engine.GeoPointToPoint(track.Location);
                DrawDataBlock(track);
            }
        }

        private void DrawDataBlock(GhostTrack track)
        {
            // Render has already stored the screen location, so a track that is not drawn here can
            // still be clicked.
            if (CurrentPrefSet.BrightnessOth == 0)
            {
                return;
            }

            FlightPlan? flightPlan = mFlightPlanRepository.Get(track.ParentTrack.AircraftId);

            if (flightPlan is null) return;

            Color dbColor = RenderUtils.ApplyColorBrightness(sColorDataBlock, CurrentPrefSet.BrightnessOth);
            Size symbolSize = Engine.MeasureText(track.PositionSymbol, FontType.Stars, CurrentPrefSet.CharSizePositionSymbols);

            // Centers the symbol on the track and lifts it one pixel. The black pass is drawn here
            // and the colored pass one pixel lower, which leaves a dark edge above the symbol.
            // Example: a 8x12 symbol at (100,100) is drawn black at (96,93) and colored at
            // (96,94).
            Point symbolLoc = new(track.ScreenLocation.Value.X - (symbolSize.Width / 2),
                                  track.ScreenLocation.Value.Y - (symbolSize.Height / 2) - 1);

            // Draw the symbol border
            Engine.RenderText(track.PositionSymbol,
                              sColorOutline,
                              symbolLoc,
                              mZCoord,
                              FontType.Stars,
                              CurrentPrefSet.CharSizePositionSymbols);

            // Draw the symbol on top
            symbolLoc.Offset(0, 1);

            Engine.RenderText(track.PositionSymbol,
                              dbColor,
                              symbolLoc,
                              mZCoord,
                              FontType.Stars,
                              CurrentPrefSet.CharSizePositionSymbols);

            RpcRunwayStatus status = mCrdaManager.GetRpcRunwayStatus(track.RpcRunway);

            // The runway status direction wins unless it is Default; then the runway's own default
            // applies unless that is also Default; only then the pref set's tracked leader
            // direction is used.
            LeaderDirection ld = status.LeaderDirection == LeaderDirection.Default
                ? (LeaderDirection)track.RpcRunway.DefaultLeaderDirection == LeaderDirection.Default
                    ? CurrentPrefSet.LeaderDirTracked
                    : (LeaderDirection)track.RpcRunway.DefaultLeaderDirection
                : status.LeaderDirection;

            List<TextFragment> fragments = new();

            // Half a character height, used to raise the data block so its first row sits level
            // with the leader line end.
            int lineHeight = Engine.GetCharSize(FontType.Stars, CurrentPrefSet.CharSizeDataBlocks).Height / 2;

            // Row 0
            // -----------

            string fdbSpeed = track.ParentTrack.GroundSpeed != null
                ? (track.ParentTrack.GroundSpeed.Value / 10).ToString("00")
                : "";

            // Written back to the track, so an unassociated parent always drops row 0.
            if (!track.ParentTrack.IsAssociated)
            {
                track.IsFdb = false;
            }

            if (track.IsFdb)
            {
                // Row 0, the aircraft id, appears only for a full data block.
                fragments.Add(new(
                track.ParentTrack.AircraftId,
                dbColor,
                default,
                null,
                false,
                true));
            }

            // Row 1
            // -----------
            StringBuilder sb = new StringBuilder();

            // Row 1 is the ground speed in tens formatted to two digits, V for a VFR altitude or a
            // space, then the category. Example: ground speed 250 and VFR give "25V" followed by
            // the category. Trim removes the space when there is no speed and the altitude is not
            // VFR.
            sb.AppendFormat("{0}", fdbSpeed);
            sb.Append(flightPlan.ParsedAltitude.IsVfr ? "V" : " ");
            sb.Append($"{track.ParentTrack.Category}");

            fragments.Add(new(
            sb.ToString().Trim(),
            dbColor,
            default,
            null,
            false,
            true));

            double dx, dy;

            int leaderHeading = ld.GetHeading();
            // Each leader length step is 20 pixels; at zero the line is skipped and the data block
            // is placed from the track location itself.
            int vectorLength = CurrentPrefSet.LeaderLength * 20;

            // Screen Y grows downward, so dy is subtracted while dx is added.
            NavCalc.GetDeltas(LEADER_LINE_OFFSET, leaderHeading, out dx, out dy);
            Point ptLLBegin = new Point(track.ScreenLocation.Value.X + (int)dx,
                                        track.ScreenLocation.Value.Y - (int)dy);

            NavCalc.GetDeltas(vectorLength, leaderHeading, out dx, out dy);
            Point ptLL = new Point(track.ScreenLocation.Value.X + (int)dx,
                                   track.ScreenLocation.Value.Y - (int)dy);

            //Draw the leader line after computing start and end points
            if (vectorLength > 0 && CurrentPrefSet.BrightnessOth > 0)
            {
                Engine.RenderLine(ptLLBegin,
                                  ptLL,
                                  mZCoord,
                                  dbColor,
                                  1f);
            }

            Point dbLoc;
            TextBlock textBlock;

            // On the left side the rows are right-justified and the widest one is measured so the
            // block ends 2 pixels left of the leader end; on the right side it starts 2 pixels
            // right of it.
            if (ld.IsLeftSideStars())
            {
                TextJustifier.RightJustify(fragments);
                int maxLen = Engine.MeasureText(fragments, FontType.Stars, CurrentPrefSet.CharSizeDataBlocks, LINE_SPACING).Width;
                dbLoc = new Point(ptLL.X - 2 - maxLen, ptLL.Y - lineHeight - 1);
            }
            else
            {
                dbLoc = new Point(ptLL.X + 2, ptLL.Y - lineHeight - 1);
            }

            textBlock = new(fragments, LINE_SPACING);

            Engine.RenderText(textBlock,
                              dbLoc,
                              mZCoord,
                              FontType.Stars,
                              CurrentPrefSet.CharSizeDataBlocks);
        }

        /// <summary>
        /// Only left clicks are handled; returning true consumes the click when a ghost track was
        /// hit.
        /// </summary>
        public bool HandleMouseDown(CRCMouseEventArgs e)
        {
            if (e.Button != MouseButton.Left)
            {
                return false;
            }

            GhostTrack? target = GetClickedTrack(e.Location);

            if (target != null)
            {
                mInputManager.HandleGhostTrackClicked(target, e);
                return true;
            }

            return false;
        }

        private GhostTrack? GetClickedTrack(Point loc)
        {
            // Returns the first hit in repository order, not the closest one.
            return mGhostTrackRepository.GetAll()
                                        .FirstOrDefault(track => track.IsSuppressed is false && track.ScreenLocation is not null && Math.Abs(loc.X - track.ScreenLocation.Value.X) <= TRACK_CLICK_SPOT_RADIUS && Math.Abs(loc.Y - track.ScreenLocation.Value.Y) <= TRACK_CLICK_SPOT_RADIUS);
        }
    }
}
