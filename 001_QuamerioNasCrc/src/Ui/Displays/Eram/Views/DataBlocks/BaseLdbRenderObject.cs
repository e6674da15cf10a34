/*
 * Base for limited data blocks, whose short text lines sit beside the target symbol. Each update a
 * subclass calls TryLdbBaseUpdate, which reads the target and sets the anchor, leader side, beacon
 * selection and special-purpose text, then applies the radar filters. The subclass then fills the
 * line fields, checks FieldsAreValid and positions text with GetFieldsAnchor. The filter flag
 * applied to beacon-selected targets depends on whether the block is paired.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using Quamerio.Nas.Crc.Sessions;
using Quamerio.Nas.Crc.Ui.Displays.Eram.DataBlocks;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Settings;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Styles;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Targets;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Tracks;
using Quamerio.Nas.Crc.FlightPlans;
using Quamerio.Nas.Crc.Profiles;
using Quamerio.Nas.Render.Engine;
using Quamerio.Nas.Render.Engine.Renderable.Text;
using static Quamerio.Nas.Common.EramSpecialPurposeCodeExtensions;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views.DataBlocks;

public abstract class BaseLdbRenderObject : BaseDataBlockRenderObject
{
    private const int WEST_OFFSET = 10;

    private readonly ISessionManager mSessionManager;
    private readonly RadarFilters mRadarFilter;

    protected string mLine1;
    protected string mLine2;
    protected string mLine3;
    protected bool mIsWest;
    protected bool mIsBeaconSelected;

    protected BaseLdbRenderObject(
        BaseDataBlock dataBlock,
        EramDisplayContext displayContext,
        IRadarTargetRepository targetRepository,
        ITrackRepository trackRepository,
        IFlightPlanRepository flightPlanRepository,
        IStyleManager styleManager,
        ISessionManager sessionManager)
        : base(
            dataBlock,
            displayContext,
            targetRepository,
            trackRepository,
            flightPlanRepository,
            styleManager)
    {
        mSessionManager = sessionManager;
        // Paired blocks are checked against the PairedLdbs filter flag, all others against
        // UnpairedLdbs.
        mRadarFilter = dataBlock is PairedLdb ? RadarFilters.PairedLdbs : RadarFilters.UnpairedLdbs;
        mLine1 = "";
        mLine2 = "";
        mLine3 = "";
    }

    protected Profile Profile => mSessionManager.CurrentSession.Profile;

    /// <summary>
    /// Returns false when no target exists or the filters exclude it. When filtered out,
    /// AnchorLocation, symbol type, leader side and beacon selection have already been updated and
    /// target is set.
    /// </summary>
    protected bool TryLdbBaseUpdate(BaseDataBlock dataBlock,
        [MaybeNullWhen(false)] out EramTarget target, out int? beaconCode, out string? specialText)
    {
        beaconCode = null;
        specialText = null;
        target = null;

        var _target = mTargetRepository.Get(AircraftId);
        if (_target == null) return false;
        target = _target;

        AnchorLocation = Engine.GeoPointToPoint(target.Location);

        mTargetSymbolType = target.SymbolType;
        mIsWest = dataBlock.LeaderDirection == global::Quamerio.Nas.Common.LeaderDirection.W;

        beaconCode = target.BeaconCode;

        if (beaconCode != null)
        {
            mIsBeaconSelected = Profile.SelectedBeaconCodes.Contains(beaconCode.Value);
            if (beaconCode.Value.IsSpc())
            {
                specialText = beaconCode.Value.ToSpc().ToString();
            }
        }
        else
        {
            mIsBeaconSelected = false;
        }

        if (!InFilters(target)) return false;

        // Only a special-purpose beacon code makes the block blink.
        mIsBlinking = specialText != null;

        return true;
    }

    /// <summary>
    /// The block shows when AllLdbs is set, when the beacon is selected and the paired or unpaired
    /// flag is set, or when the altitude falls within the LDB limits. A target without an adjusted
    /// altitude always passes the altitude test.
    /// </summary>
    private bool InFilters(EramTarget target)
    {
        var altitudeFilter = target.AdjustedAltitude == null || DisplaySettings.AltitudeLimitsLdbs.Contains(target.AdjustedAltitude.Value);

        return ((DisplaySettings.RadarFilters.HasFlag(RadarFilters.AllLdbs) ||
            mIsBeaconSelected && DisplaySettings.RadarFilters.HasFlag(mRadarFilter)) || altitudeFilter);
    }

    /// <summary>
    /// Special-purpose text takes precedence over the code. With the Code override on, a code
    /// prints as four digits, so 42 gives "0042", and a missing code prints as four spaces to keep
    /// the width.
    /// </summary>
    protected string FormatLine3(int? beaconCode, string? specialText)
    {
        if (specialText != null)
        {
            return specialText;
        }

        if (DisplaySettings.DbFieldOverrides.IsSet(DbFieldOverrides.Code))
        {
            return beaconCode == null ? "    " : beaconCode.Value.ToString("D4");
        }

        return "";
    }

    protected bool FieldsAreValid() => !string.IsNullOrEmpty(mLine1) || !string.IsNullOrEmpty(mLine2) || !string.IsNullOrEmpty(mLine3);

    protected Point GetFieldsAnchor(Style fieldsStyle)
    {
        var style = ViewRadarTargets.GetTargetSymbolStyle(mTargetSymbolType, mStyles);
        var symbolSize = Engine.GetSymbolSize(FontType.EramTargetSymbols, style.FontSize);
        var fieldsCharSize = Engine.GetCharSize(FontType.EramText, fieldsStyle.FontSize);
        int yOffset = (int)Math.Ceiling(symbolSize.Height / 2.0) - fieldsCharSize.Height;

        int xOffset = (mIsWest ? -1 : 1) * (symbolSize.Width / 2);

        if (mIsWest)
        {
            string longestLine = mLine1.Length >= mLine2.Length ? mLine1 : mLine2;
            int lineWidth = Engine.MeasureText(longestLine, FontType.EramText, fieldsStyle.FontSize).Width;
            xOffset -= lineWidth + WEST_OFFSET;
        }

        return new Point(AnchorLocation.X + xOffset, AnchorLocation.Y + yOffset);
    }
}
