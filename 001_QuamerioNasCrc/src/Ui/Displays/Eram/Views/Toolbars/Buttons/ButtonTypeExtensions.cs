/*
 * Classifies ButtonType values by contiguous enum ranges, converts a member of a range into the
 * matching settings enum, and supplies each type's two-line toolbar label. Every To conversion
 * subtracts the first member of its range, so it depends on ButtonType and the target enum being
 * declared in the same order. None of them checks the range, which makes the paired Is method its
 * precondition; ButtonFactory relies on the brightness, font size and map filter predicates the
 * same way. HasBcpa is built from the brightness predicates plus a fixed list of types, and
 * GetLines answers for every type, falling back to two empty lines.
 */
using Quamerio.Nas.Crc.Ui.Displays.Eram.Settings;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Styles;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Toolbars.Buttons;

public static class ButtonTypeExtensions
{
    /// <summary>
    /// ButtonFactory uses this to send a type to the map filter button before it reaches its
    /// switch.
    /// </summary>
    public static bool IsMapFilter(this ButtonType buttonType)
    {
        // Map filter buttons must stay a contiguous run of enum values from Filter1 to
        // Filter40; inserting an unrelated member inside that run would turn it into a map
        // filter.
        return buttonType is >= ButtonType.Filter1 and <= ButtonType.Filter40;
    }

    /// <summary>
    /// There is no range check here: a type declared before Filter1 yields zero or a negative
    /// number, which goes on to the numeric conversion as it is. Filter40 gives 40.
    /// </summary>
    public static MapFilters ToMapFilter(this ButtonType buttonType)
    {
        // The offset is one-based, so Filter1 becomes 1 and the next member 2, before ToMapFilter
        // converts the number.
        var index = buttonType - ButtonType.Filter1 + 1;
        // Subtracting two enum values yields a number rather than a ButtonType, so this resolves
        // to the numeric ToMapFilter extension and does not call itself.
        return index.ToMapFilter();
    }

    public static bool IsRadarFilter(this ButtonType buttonType)
    {
        // Radar filter buttons must stay contiguous from AllLdbsFilter to EcmStrobeLinesFilter.
        return buttonType is >= ButtonType.AllLdbsFilter and <= ButtonType.EcmStrobeLinesFilter;
    }

    public static RadarFilters ToRadarFilter(this ButtonType buttonType)
    {
        // One-based like the map filters: AllLdbsFilter gives 1.
        var index = buttonType - ButtonType.AllLdbsFilter + 1;
        // As with the map filters, the offset is a number, so this resolves to the numeric
        // ToRadarFilter extension; values outside the run are not rejected here.
        return index.ToRadarFilter();
    }

    public static bool IsDbFieldFilter(this ButtonType buttonType)
    {
        // Database field filter buttons must stay contiguous from NonRvsmIndicatorDisplay to
        // DelayRdbDisplay.
        return buttonType is >= ButtonType.NonRvsmIndicatorDisplay and <= ButtonType.DelayRdbDisplay;
    }

    public static DbFieldFilters ToDbFieldFilter(this ButtonType buttonType)
    {
        // One-based: NonRvsmIndicatorDisplay gives 1.
        var index = buttonType - ButtonType.NonRvsmIndicatorDisplay + 1;
        // A type declared past DelayRdbDisplay gives an index beyond the run and is passed on
        // unchecked.
        return index.ToDbFieldFilter();
    }

    /// <summary>
    /// Pattern and binds tighter than or, so this reads as NonAdsbBrightness alone, or
    /// BackgroundBrightness through OutageBrightness, or MapBcg1 through MapBcg40. ToBcg also
    /// handles NonAdsbBrightness by name.
    /// </summary>
    public static bool IsBrightness(this ButtonType buttonType)
    {
        return buttonType is ButtonType.NonAdsbBrightness
            or >= ButtonType.BackgroundBrightness
            and <= ButtonType.OutageBrightness
            or >= ButtonType.MapBcg1
            and <= ButtonType.MapBcg40;
    }

    /// <summary>
    /// The three branches mirror IsBrightness: the single NonAdsbBrightness member first, then the
    /// MapBcg run, then the BackgroundBrightness run as the fallback.
    /// </summary>
    public static Bcg ToBcg(this ButtonType buttonType)
    {
        if (buttonType == ButtonType.NonAdsbBrightness)
        {
            return Bcg.NonAdsb;
        }

        // The second brightness range maps onto Bcg from 23 upward, so MapBcg1 gives Bcg 23
        // (MapGroup1) and the member after it gives 24.
        if (buttonType is >= ButtonType.MapBcg1 and <= ButtonType.MapBcg40)
        {
            const int index = 23;
            var offset = buttonType - ButtonType.MapBcg1;
            // MapBcg40 gives 23 + 39 = 62; casting a number to an enum does not check that Bcg
            // defines that value.
            return (Bcg)(index + (int)offset);
        }

        // Everything else counts from BackgroundBrightness as Bcg 0. A type outside the
        // brightness ranges still gets a cast value here, so callers check IsBrightness first.
        var position = buttonType - ButtonType.BackgroundBrightness;
        // OutageBrightness, the end of the first run, gives its distance from
        // BackgroundBrightness. That distance has to stay below 23, or values from this run would
        // collide with those the MapBcg run produces.
        return (Bcg)position;
    }

    /// <summary>
    /// ButtonFactory routes this run to increment/decrement buttons along with brightness and font
    /// size, and HasBcpa excludes it.
    /// </summary>
    public static bool IsBrightnessModifier(this ButtonType buttonType)
    {
        return buttonType is >= ButtonType.SelectLdbBrightness and <= ButtonType.DwellBrightness;
    }

    public static BcgModifier ToBcgModifier(this ButtonType buttonType)
    {
        // SelectLdbBrightness is BcgModifier 0, and the order of the range must match BcgModifier.
        var position = buttonType - ButtonType.SelectLdbBrightness;
        // A type below SelectLdbBrightness gives a negative position, and one past DwellBrightness
        // gives a position beyond the last modifier; the cast accepts either.
        return (BcgModifier)position;
    }

    public static bool IsFontSize(this ButtonType buttonType)
    {
        // ButtonFactory treats this run like brightness and builds increment/decrement buttons for
        // it. A font size type declared outside FdbFontSize to FdbPortalFontSize returns false
        // here, whatever its name.
        return buttonType is >= ButtonType.FdbFontSize and <= ButtonType.FdbPortalFontSize;
    }

    public static FontSize ToFontSize(this ButtonType buttonType)
    {
        // Zero-based: FdbFontSize is FontSize 0. The FontSize order must follow the enum
        // range, ending at FdbPortalFontSize.
        var index = buttonType - ButtonType.FdbFontSize;
        return (FontSize)index;
    }

    /// <summary>
    /// True for every type except brightness types, brightness modifiers and nine named types:
    /// cursor speed and size, audio volume, the three NEXRAD types and the three weather intensity
    /// levels. Menus, toggles and map filters all return true. NexradBrightness is listed by name,
    /// so it is excluded whether or not it falls inside a brightness run.
    /// </summary>
    public static bool HasBcpa(this ButtonType buttonType)
    {
        return !buttonType.IsBrightness()
               && !buttonType.IsBrightnessModifier()
               && buttonType
                   is not (ButtonType.CursorSpeed or ButtonType.CursorSize or ButtonType.AudioVolume
                   or ButtonType.NexradBrightness or ButtonType.NexradIntensity or ButtonType.NexradStrata
                   or ButtonType.LowIntensityWeather or ButtonType.MediumIntensityWeather
                   or ButtonType.HighIntensityWeather);
    }

    /// <summary>
    /// Returns a new two-element array on each call. A one-word label gets an empty second line,
    /// and any type without an arm, such as Filter1 through Filter40 or MapBcg1 through MapBcg40,
    /// gets two empty lines.
    /// </summary>
    public static string[] GetLines(this ButtonType buttonType)
    {
        // Some second lines hold digits, such as "1" for CursorSpeed and "5" for AudioVolume.
        // These are constant text, because this method reads no settings.
        return buttonType switch
        {
            ButtonType.VectorLength => ["VECTOR", ""],
            ButtonType.CrrFix => ["CRR", "FIX"],
            ButtonType.SpeedAdvisory => ["SPEED", "ADVSRY"],
            ButtonType.WeatherMenu => ["WX", ""],
            ButtonType.MapBrightnessMenu => ["MAP", "BRIGHT"],
            ButtonType.BacklightBrightness => ["BCKLGHT", ""],
            ButtonType.CpdlcBrightnessMenu => ["CPDLC", ""],
            ButtonType.ButtonBrightness => ["BUTTON", ""],
            ButtonType.BackgroundBrightness => ["BCKGRD", ""],
            ButtonType.BorderBrightness => ["BORDER", ""],
            ButtonType.CursorBrightness => ["CURSOR", ""],
            ButtonType.ToolbarBrightness => ["TOOLBAR", ""],
            ButtonType.TextBrightness => ["TEXT", ""],
            ButtonType.ToolbarBorderBrightness => ["TB BRDR", ""],
            ButtonType.PairedTargetBrightness => ["PR TGT", ""],
            ButtonType.SdBorderBrightness => ["AB BRDR", ""],
            ButtonType.UnpairedTargetBrightness => ["UNP TGT", ""],
            ButtonType.FdbBrightness => ["FDB", ""],
            ButtonType.PairedTargetHistoryBrightness => ["PR HST", ""],
            ButtonType.FdbPortalBrightness => ["PORTAL", ""],
            ButtonType.UnpairedTargetHistoryBrightness => ["UNP HST", ""],
            ButtonType.SatCommBrightness => ["SATCOMM", ""],
            ButtonType.LdbBrightness => ["LDB", ""],
            ButtonType.FdbOnFrequencyBrightness => ["ON-FREQ", ""],
            ButtonType.SelectLdbBrightness => ["SLDB", ""],
            ButtonType.FdbLine4Brightness => ["LINE 4", ""],
            ButtonType.WeatherBrightness => ["WX", ""],
            ButtonType.DwellBrightness => ["DWELL", ""],
            ButtonType.NexradBrightness => ["NEXRAD", ""],
            ButtonType.FdbPortalFenceBrightness => ["FENCE", ""],
            ButtonType.FelIndicatorBrightness => ["DBFEL", ""],
            ButtonType.OutageBrightness => ["OUTAGE", ""],
            ButtonType.PositionReliefCheckList => ["POS", "CHECK"],
            ButtonType.EmergencyCheckList => ["EMERG", "CHECK"],
            ButtonType.CursorSpeed => ["SPEED", "1"],
            ButtonType.CursorSize => ["SIZE", ""],
            ButtonType.AudioVolume => ["VOLUME", "5"],
            ButtonType.NonRvsmIndicatorDisplay => ["NON-", "RVSM"],
            ButtonType.NonAdsbIndicatorDisplay => ["NON-", "ADSB"],
            ButtonType.VriOverride => ["VRI", ""],
            ButtonType.NonAdsbBrightness => ["NONADSB", ""],
            ButtonType.BeaconCodeDisplayOverride => ["CODE", ""],
            ButtonType.SatCommDisplay => ["SAT", "COMM"],
            ButtonType.SpeedDisplayOverride => ["SPEED", ""],
            ButtonType.TfmRerouteIndicatorDisplay => ["TFM", "REROUTE"],
            ButtonType.DestinationDisplay => ["DEST", ""],
            ButtonType.CrrRdbDisplay => ["CRR", "RDB"],
            ButtonType.AircraftDataDisplay => ["TYPE", ""],
            ButtonType.StaRdbDisplay => ["STA", "RDB"],
            ButtonType.FdbLeaderLength => ["FDB LDR", ""],
            ButtonType.DelayRdbDisplay => ["DELAY", "RDB"],
            ButtonType.BcastFlidDisplay => ["BCAST", "FLID"],
            ButtonType.DelayFormatOverride => ["DELAY", "FORMAT"],
            ButtonType.FdbPortalFenceDisplay => ["PORTAL", "FENCE"],
            ButtonType.Fdb4thLineFontSize => ["LINE4", ""],
            ButtonType.RdbFontSize => ["RDB", ""],
            ButtonType.FdbFontSize => ["FDB", ""],
            ButtonType.LdbFontSize => ["LDB", ""],
            ButtonType.FdbPortalFontSize => ["PORTAL", ""],
            ButtonType.OutageFontSize => ["OUTAGE", ""],
            ButtonType.ToolbarFontSize => ["TOOLBAR", ""],
            ButtonType.AnnotationMenu => ["DRAW", ""],
            ButtonType.ViewsMenu => ["VIEWS", ""],
            ButtonType.AtcToolsMenu => ["ATC", "TOOLS"],
            ButtonType.CheckListsMenu => ["CHECK", "LISTS"],
            ButtonType.SdSettingMenu => ["AB", "SETTING"],
            ButtonType.CategoryMenus => ["COMMAND", "MENUS"],
            ButtonType.RangeView => ["RANGE", ""],
            ButtonType.CursorMenu => ["CURSOR", ""],
            ButtonType.AltitudeLimitsMenu => ["ALT LIM", ""],
            ButtonType.BrightnessMenu => ["BRIGHT", ""],
            ButtonType.RadarFilterMenu => ["RADAR", "FILTER"],
            ButtonType.FontSizeMenu => ["FONT", ""],
            ButtonType.PrefsetMenu => ["PREFSET", ""],
            ButtonType.DbFieldsMenu => ["DB", "FIELDS"],
            ButtonType.DeleteTearoff => ["DELETE", "TEAROFF"],
            ButtonType.AllLdbsFilter => ["ALL", "LDBS"],
            ButtonType.SelectBeaconTargetFilter => ["SELECT", "BEACON"],
            ButtonType.PairedLdbsFilter => ["PR", "LDB"],
            ButtonType.PermanentEchoFilter => ["PERM", "ECHO"],
            ButtonType.UnpairedLdbsFilter => ["UNP", "LDB"],
            ButtonType.EcmStrobeLinesFilter => ["STROBE", "LINES"],
            ButtonType.PrimaryTargetFilter => ["ALL", "PRIM"],
            ButtonType.HistoryFilter => ["HISTORY", ""],
            ButtonType.NonModeCFilter => ["NON", "MODE-C"],
            ButtonType.AsView => ["ALTIM", "SET"],
            ButtonType.DepartureView => ["DEPT", "LIST"],
            ButtonType.AhiView => ["AUTO HO", "INHIB"],
            ButtonType.FlightEventView => ["FLIGHT", "EVENT"],
            ButtonType.CfrView => ["CFR", ""],
            ButtonType.CrrView => ["CRR", ""],
            ButtonType.GroupSupView => ["GROUP", "SUP"],
            ButtonType.CodeView => ["CODE", ""],
            ButtonType.HoldViewView => ["HOLD", "LIST"],
            ButtonType.CaView => ["CONFLCT", "ALERT"],
            ButtonType.InboundView => ["INBND", "LIST"],
            ButtonType.SavedAdvisoriesView => ["CPDLC", "ADV"],
            ButtonType.MrpView => ["MRP", "LIST"],
            ButtonType.MessageHistoryView => ["CPDLC", "HIST"],
            ButtonType.SaaFilterView => ["SAA", "FILTER"],
            ButtonType.MessageOutView => ["CPDLC", "MSGOUT"],
            ButtonType.DcrdView => ["UA", ""],
            ButtonType.TocSettingsView => ["CPDLC", "TOC SET"],
            ButtonType.WxView => ["WX", "REPORT"],
            ButtonType.NexradStrata => ["NX 000", "600"],
            ButtonType.NexradIntensity => ["NX LVL", ""],
            ButtonType.LowIntensityWeather => ["WX1", ""],
            ButtonType.MediumIntensityWeather => ["WX2", ""],
            ButtonType.HighIntensityWeather => ["WX3", ""],
            ButtonType.McaToolbarDisplay => ["MCA", "TOOLBAR"],
            ButtonType.McaToolbarRaiseLower => ["MCA", "RAISE"],
            ButtonType.HorizontalToolbarDisplay => ["HORIZ", "TOOLBAR"],
            ButtonType.HorizontalToolbarRaiseLower => ["HORIZ", "RAISE"],
            ButtonType.LeftVerticalToolbarDisplay => ["LEFT", "TOOLBAR"],
            ButtonType.LeftVerticalToolbarRaiseLower => ["LEFT", "RAISE"],
            ButtonType.RightVerticalToolbarDisplay => ["RIGHT", "TOOLBAR"],
            ButtonType.RightVerticalToolbarRaiseLower => ["RIGHT", "RAISE"],
            ButtonType.MasterToolbarDisplay => ["MASTER", "TOOLBAR"],
            ButtonType.MasterToolbarRaiseLower => ["MASTER", "RAISE"],
            ButtonType.ToolbarControlMenu => ["TOOLBAR", ""],

            _ => ["", ""]
        };
    }
}
