#nullable enable

using System;
using System.Collections.Generic;
using System.Drawing;

using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.NasData;
using Quamerio.Nas.Crc.Profiles;
using Quamerio.Nas.Crc.Sessions;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.Elements;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.Settings;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.Targets;
using Quamerio.Nas.Data.Facilities;
using Quamerio.Nas.Data.Navigation;

namespace Quamerio.Nas.Crc.Ui.Displays.Asdex;

/// <summary>
///     The display backend state / logic for an ASDE-X display.
/// </summary>
public class AsdexDisplayContext
{
    // Window / input constants.
    public const int MAX_NUM_INSET_WINDOWS = 4;

    public const int MIN_BRIGHTNESS_VALUE = 20;
    public const int MIN_BRIGHTNESS        = 1;
    public const int MAX_BRIGHTNESS        = 99;

    public const int MAX_NUM_TEMP_DATA         = 100;
    public const int MAX_NUM_TEMP_DATA_PRESETS = 88;

    public static readonly Size LIST_REPOSITION_SIZE = new(300, 500); // 300x 500y

    public const int MIN_LEADER_LENGTH = 0;
    public const int MAX_LEADER_LENGTH = 15;

    public const int MIN_VECTOR_LENGTH = 1;
    public const int MAX_VECTOR_LENGTH = 20;

    public const int MIN_CHAR_SIZE     = 1;
    public const int MAX_CHAR_SIZE     = 6;
    public const int MAX_DCB_CHAR_SIZE = 3;

    public const int MIN_HISTORY_LENGTH = 1;
    public const int MAX_HISTORY_LENGTH = 7;

    public const int WINDOW_BORDER_WIDTH = 4;


    /// <summary>
    ///     Constructs a new <see cref="AsdexDisplayContext" />
    /// </summary>
    /// <param name="displaySettings">Settings object for the display.</param>
    /// <param name="navDataRepository">Navigation data repository object, containing airport information.</param>
    /// <param name="sessionManager">Session manager object, containing ARTCC information.</param>
    /// <exception cref="ApplicationException">Thrown when the facility or airport cannot be found.</exception>
    /// <exception cref="InvalidProfileException">Thrown when the facility has no ASDE-X configuration.</exception>
    public AsdexDisplayContext(AsdexDisplaySettings displaySettings, INavDataRepository navDataRepository, ISessionManager sessionManager)
    {
        // Settings is assigned before the facility lookup because the lookup reads
        // Settings.FacilityId.
        Artcc    = sessionManager.CurrentSession.Artcc;
        Settings = displaySettings;
        Facility = Artcc.FindFacility(Settings.FacilityId)
                   ?? throw new ApplicationException($"Facility {Settings.FacilityId} not found in ARTCC.");
        Airport = navDataRepository.GetAirport(Facility.Id)
                  ?? throw new ApplicationException($"Airport {Facility.Id} not found in navigation data.");
        // Computed once from the airport location; it stays fixed for the lifetime of this
        // context.
        LongitudeScaleFactor = GeoCalc.LongitudeScalingFactor(Airport.Location);

        // Checked only after the airport lookup, so a missing airport is reported before a missing
        // ASDE-X configuration. Every later use of Configuration relies on this check, since that
        // property uses the null-forgiving operator.
        if (Facility.AsdexConfiguration == null)
            throw new InvalidProfileException("AsdexConfiguration is null.");

        // Drop stored position IDs that no longer exist in the profile's configuration, so only
        // known positions remain active.
        Settings.ActivePositionIds.RemoveAll(i => !Configuration.Positions.Exists(p => p.Id == i));

        // The default position is always active after construction, even if the stored list was
        // empty or was emptied by the filter above.
        if (!Settings.ActivePositionIds.Contains(Configuration.DefaultPositionId))
            Settings.ActivePositionIds.Add(Configuration.DefaultPositionId);

        // A runway configuration with ID "limited" is added when the profile lacks one, so later
        // lookups by that ID can find an entry. This mutates the shared facility configuration,
        // not just this display.
        if (!Configuration.RunwayConfigurations.Exists(c => c.Id == "limited"))
            Configuration.RunwayConfigurations.Add(new AsdexRunwayConfiguration());

        // The starting menu depends on the DCB-off setting: Off when it is off, Main otherwise.
        DcbMenu = Settings.DcbOff ? Elements.DcbMenu.Off : Elements.DcbMenu.Main;

        // A preference set with no windows gets one default window centred on the airport, using
        // the profile's default rotation and zoom range.
        if (Settings.CurrentPrefSet.Windows.Count == 0)
        {
            var window = new AsdexWindowSettings
            {
                Center   = Airport.Location,
                Rotation = Configuration.DefaultRotation,
                Range    = Configuration.DefaultZoomRange
            };
            Settings.CurrentPrefSet.Windows.Add(window);
        }
    }

    /// <summary>
    ///     The ARTCC the display belongs to.
    /// </summary>
    public Artcc Artcc { get; }

    /// <summary>
    ///     The facility object. Contains various display settings defined in the profile.
    /// </summary>
    public Facility Facility { get; }

    /// <summary>
    ///     Configuration for the ASDE-X Display; part of the facility object.
    /// </summary>
    public AsdexConfiguration Configuration => Facility.AsdexConfiguration!;

    /// <summary>
    ///     The airport; contains data such as radar center and airport elevation.
    /// </summary>
    public Airport Airport { get; }

    /// <summary>
    ///     The display settings instance.
    /// </summary>
    public AsdexDisplaySettings Settings { get; }

    /// <summary>
    ///     Event scope group ID within the ASDE-X scope.
    /// </summary>
    public int EventScope => Settings.EventScope;

    /// <summary>
    ///     Alias for <see cref="Data.Navigation.Airport.IcaoId" />.
    /// </summary>
    public string IcaoId => Airport.IcaoId;

    // UI State
    public DataBlockTraitArea? SelectedDbArea { get; set; }

    /// <summary>
    /// Keyed by string; entries are managed by code outside this class.
    /// </summary>
    public Dictionary<string, DcbButton> CursorOverDcbButton { get; } = new();

    public ISelectableIcon? SelectedIcon { get; set; }

    public DcbMenu? DcbMenu { get; set; }

    public bool CursorOverDcb { get; set; }


    public double LongitudeScaleFactor { get; }
    public int    DcbScrollOffset      { get; set; }
}
