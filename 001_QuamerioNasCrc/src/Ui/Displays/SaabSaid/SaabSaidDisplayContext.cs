using System.Collections.Generic;
using System.Drawing;
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.NasData;
using Quamerio.Nas.Crc.Profiles;
using Quamerio.Nas.Crc.Sessions;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Elements;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Settings;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Targets;
using Quamerio.Nas.Data.Facilities;
using Quamerio.Nas.Data.Facilities.Said.Saab;
using Quamerio.Nas.Data.Navigation;

namespace Quamerio.Nas.Crc.Ui.Displays.SaabSaid
{
    /// <summary>
    /// The context for a <see cref="SaabSaidDisplayViewModel"/>.
    /// </summary>
    public class SaabSaidDisplayContext
    {
        /// <summary>
        /// The size used when repositioning a list.
        /// </summary>
        public static readonly Size LIST_REPOSITION_SIZE = new(300, 500);

        /// <summary>
        /// The maximum number of inset windows.
        /// </summary>
        public const int MAX_NUM_INSET_WINDOWS = 4;


        /// <summary>
        /// The minimum brightness value.
        /// </summary>
        public const int MIN_BRIGHTNESS_VALUE = 20;

        /// <summary>
        /// The minimum brightness.
        /// </summary>
        public const int MIN_BRIGHTNESS = 1;

        /// <summary>
        /// The maximum brightness.
        /// </summary>
        public const int MAX_BRIGHTNESS = 99;

        /// <summary>
        /// The maximum number of temporary data entries.
        /// </summary>
        public const int MAX_NUM_TEMP_DATA = 100;

        /// <summary>
        /// The maximum number of temporary data presets.
        /// </summary>
        public const int MAX_NUM_TEMP_DATA_PRESETS = MAX_NUM_TEMP_DATA - 12;

        /// <summary>
        /// The minimum leader length.
        /// </summary>
        public const int MIN_LEADER_LENGTH = 0;

        /// <summary>
        /// The maximum leader length.
        /// </summary>
        public const int MAX_LEADER_LENGTH = 15;

        /// <summary>
        /// The maximum label deconfliction range in NM.
        /// </summary>
        public const int MAX_LABEL_DECONFLICT_RANGE = 500;

        /// <summary>
        /// The minimum vector length.
        /// </summary>
        public const int MIN_VECTOR_LENGTH = 1;

        /// <summary>
        /// The maximum vector length.
        /// </summary>
        public const int MAX_VECTOR_LENGTH = 20;

        /// <summary>
        /// The minimum character size.
        /// </summary>
        public const int MIN_CHAR_SIZE = 1;

        /// <summary>
        /// The maximum character size.
        /// </summary>
        public const int MAX_CHAR_SIZE = 6;

        /// <summary>
        /// The maximum character size for the DCB.
        /// </summary>
        public const int MAX_DCB_CHAR_SIZE = 3;

        /// <summary>
        /// The minimum history length.
        /// </summary>
        public const int MIN_HISTORY_LENGTH = 1;

        /// <summary>
        /// The maximum history length.
        /// </summary>
        public const int MAX_HISTORY_LENGTH = 7;

        /// <summary>
        /// The minimum range ring scale.
        /// </summary>
        public const int MIN_RANGE_RING_SCALE = 1;

        /// <summary>
        /// The maximum range ring scale.
        /// </summary>
        public const int MAX_RANGE_RING_SCALE = 100;

        /// <summary>
        /// The width of the window border.
        /// </summary>
        public const int WINDOW_BORDER_WIDTH = 4;

        /// <summary>
        /// The DCB buttons the cursor is over, by key.
        /// </summary>
        public Dictionary<string, DcbButton> CursorOverDcbButton { get; } = new();

        /// <summary>
        /// The ARTCC.
        /// </summary>
        public Artcc Artcc { get; }

        /// <summary>
        /// The facility that the display is backed by.
        /// </summary>
        public Facility Facility { get; }

        /// <summary>
        /// The configuration for the Saab said.
        /// </summary>
        public SaabConfiguration Configuration => Facility.SaidConfiguration.SaabConfiguration;

        /// <summary>
        /// The airport that this display is for.
        /// </summary>
        public Airport Airport { get; }

        /// <summary>
        /// The settings for this display.
        /// </summary>
        public SaabSaidDisplaySettings Settings { get; }

        /// <summary>
        /// The event scope.
        /// </summary>
        public int EventScope => Settings.EventScope;

        /// <summary>
        /// The ICAO id.
        /// </summary>
        public string IcaoId => Airport.IcaoId;

        /// <summary>
        /// The data block area under the cursor.
        /// </summary>
        public DataBlockTraitArea SelectedDbArea { get; set; }

        /// <summary>
        /// The icon target under the cursor.
        /// </summary>
        public ISelectableIcon SelectedIcon { get; set; }

        /// <summary>
        /// The starting value is set in the constructor from Settings.DcbOff.
        /// </summary>
        public DcbMenu DcbMenu { get; set; }

        /// <summary>
        /// True if the cursor is over the DCB.
        /// </summary>
        public bool CursorOverDcb { get; set; }


        /// <summary>
        /// This is computed once from the airport location in the constructor and stays fixed for
        /// this context.
        /// </summary>
        public double LongitudeScaleFactor { get; }

        public int DcbScrollOffset { get; set; }

        /// <summary>
        /// Constructs a new <see cref="SaabSaidDisplayContext"/>.
        /// </summary>
        /// <param name="displaySettings">The settings for the display.</param>
        /// <param name="navDataRepository">The navigation data repository.</param>
        /// <param name="sessionManager">The session manager.</param>
        public SaabSaidDisplayContext(SaabSaidDisplaySettings displaySettings, INavDataRepository navDataRepository, ISessionManager sessionManager)
        {
            // The session must already have a current session with an ARTCC; every later lookup
            // depends on it.
            Artcc = sessionManager.CurrentSession.Artcc;

            Settings = displaySettings;

            // The facility id in the settings must exist in the session's ARTCC, otherwise
            // construction fails with ApplicationException.
            Facility = Artcc.FindFacility(Settings.FacilityId) ?? throw new ApplicationException($"Facility {Settings.FacilityId} not found in ARTCC.");

            // The airport is looked up with the facility's Id, so that Id must also be a known
            // airport identifier.
            Airport = navDataRepository.GetAirport(Facility.Id) ?? throw new ApplicationException($"Airport {Facility.Id} not found in navigation data.");

            // This needs Airport, which is why it follows the airport lookup.
            LongitudeScaleFactor = GeoCalc.LongitudeScalingFactor(Airport.Location);

            // This check must precede any read of Configuration, because Configuration
            // dereferences SaidConfiguration without a null check. The first read is the main
            // window setup below.
            if (Facility.SaidConfiguration?.SaabConfiguration == null)
            {
                throw new InvalidProfileException("SaabConfiguration is null.");
            }

            // With the DCB off, the menu starts at Off instead of Main.
            DcbMenu = Settings.DcbOff ? DcbMenu.Off : DcbMenu.Main;

            // This runs only when the current preference set has no windows, and existing windows
            // are never replaced. The new window is added to the settings object passed in, so it
            // stays there after construction. It is centred on the airport and uses the facility's
            // default rotation and zoom range.
            if (Settings.CurrentPrefSet.Windows.Count == 0)
            {
                // If there are no windows, create the main window
                SaabSaidWindowSettings mainWindow = new()
                {
                    Center = Airport.Location,
                    Rotation = Configuration.DefaultRotation,
                    Range = Configuration.DefaultZoomRange
                };

                Settings.CurrentPrefSet.Windows.Add(mainWindow);
            }
        }
    }
}
