/*
 * Draws radar target history symbols. Each Render groups repository entries by aircraft, takes the
 * newest HistoryCount entries for each aircraft, and filters them. The remaining locations are
 * bucketed by symbol type, so each type is drawn with one RenderSymbol call in a style chosen for
 * that type. Nothing is cached; the groups are rebuilt every frame, and a HistoryCount of 0
 * disables drawing.
 */
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.Profiles;
using Quamerio.Nas.Crc.Sessions;
using Quamerio.Nas.Crc.Ui.Displays.Eram.DataBlocks;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Settings;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Styles;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Targets;
using Quamerio.Nas.Messaging.Entities;
using Quamerio.Nas.Render.Engine.Renderable.Text;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views;

public class ViewRadarTargetHistories : IView
{
    private readonly Profile mProfile;
    private readonly EramDisplayContext mDisplayContext;
    private readonly IRadarTargetHistoryRepository mRepository;
    private readonly IDataBlockRepository mDataBlockRepository;
    private readonly IStyleManager mStyles;

    public ViewRadarTargetHistories(EramDisplayContext displayContext, IRadarTargetHistoryRepository repository, IDataBlockRepository dataBlockRepository, ISessionManager sessionManager,
        IStyleManager styleManager)
    {
        // The profile is captured once here, so its selected beacon codes are read from this
        // profile for the life of the view.
        mProfile = sessionManager.CurrentSession.Profile;
        mDisplayContext = displayContext;
        mRepository = repository;
        mDataBlockRepository = dataBlockRepository;
        mStyles = styleManager;
    }

    private EramDisplaySettings DisplaySettings => mDisplayContext.Settings;

    private Render.Engine.DisplayEngine Engine => mDisplayContext.Engine;

    public void Render()
    {
        if (mDisplayContext.Settings.HistoryCount == 0)
        {
            return;
        }

        var groups = new Dictionary<EramTargetSymbolType, List<GeoPoint>>();
        foreach (var historyEntries in mRepository.GetAll().GroupBy(e => e.AircraftId).ToList())
        {
            // The filter is applied after Take. With HistoryCount 5 and eight entries for an
            // aircraft, only the five newest are considered, and a filtered-out entry is not
            // replaced by an older one.
            foreach (var entry in historyEntries.OrderByDescending(e => e.CreatedAt).Take(mDisplayContext.Settings.HistoryCount))
            {
                if (!ShouldDisplayHistoryEntry(entry))
                {
                    continue;
                }

                if (!groups.TryGetValue(entry.SymbolType, out var entries))
                {
                    entries = new List<GeoPoint>();
                    groups.Add(entry.SymbolType, entries);
                }

                entries.Add(entry.Location);
            }
        }

        foreach (var group in groups)
        {
            var style = GetStyle(group.Key);
            // The symbol type's integer value is used as the glyph code in the ERAM target symbol
            // font.
            Engine.RenderSymbol((int)group.Key, group.Value, DisplayPrecedenceManager.DisplayPrecedence.TargetHistories.GetZIndex(DisplaySettings), FontType.EramTargetSymbols, style.ForegroundColor);
        }
    }

    /// <summary>
    /// Both uncorrelated primary types share the unpaired style and correlated primary uses the
    /// paired style. Every other type, including any added later, falls to the beacon style.
    /// </summary>
    private Style GetStyle(EramTargetSymbolType type)
    {
        return type switch
        {
            EramTargetSymbolType.UncorrelatedPrimaryStrong => mStyles.UnpairedPrimaryTargetHistories,
            EramTargetSymbolType.UncorrelatedPrimaryWeak => mStyles.UnpairedPrimaryTargetHistories,
            EramTargetSymbolType.CorrelatedPrimary => mStyles.PairedPrimaryTargetHistories,
            _ => mStyles.BeaconTargetHistories
        };
    }

    /// <summary>
    /// An entry is shown when any one of these holds: the AllPrimary filter is set and its symbol
    /// is primary; the SelectBeacon filter is set and its beacon code is among the profile's
    /// selected codes; the aircraft has an Fdb data block; or its adjusted altitude lies within the
    /// target altitude limits. An entry with no beacon code or no altitude fails the checks that
    /// use that value.
    /// </summary>
    private bool ShouldDisplayHistoryEntry(EramTargetHistoryEntryDto entry)
    {
        var historyOnlyFromSelectedBeaconCodes = entry.BeaconCode.HasValue && mProfile.SelectedBeaconCodes.Contains(entry.BeaconCode.Value);
        var displayDueToPrimaryTargetFilter = DisplaySettings.RadarFilters.HasFlag(RadarFilters.AllPrimary) && entry.SymbolType.IsPrimary();
        var displayDueToBeaconCodeFilter = DisplaySettings.RadarFilters.HasFlag(RadarFilters.SelectBeacon) && historyOnlyFromSelectedBeaconCodes;
        var matchesCorrespondingDataBlock = mDataBlockRepository.GetByAircraftId(entry.AircraftId).Any(d => d is Fdb);
        var shouldShowDueToFiltering = displayDueToPrimaryTargetFilter || displayDueToBeaconCodeFilter || matchesCorrespondingDataBlock;

        var shouldShowAssociatedTarget = entry.AdjustedAltitude != null && DisplaySettings.AltitudeLimitsTargets.Contains(entry.AdjustedAltitude!.Value);
        return shouldShowAssociatedTarget || shouldShowDueToFiltering;
    }
}
