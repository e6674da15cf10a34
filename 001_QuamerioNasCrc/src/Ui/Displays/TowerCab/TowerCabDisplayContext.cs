using System.Drawing;
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.NasData;
using Quamerio.Nas.Crc.Profiles;
using Quamerio.Nas.Crc.Sessions;
using Quamerio.Nas.Crc.Ui.Displays.TowerCab.Settings;
using Quamerio.Nas.Data.Facilities;
using Quamerio.Nas.Render.Engine;

namespace Quamerio.Nas.Crc.Ui.Displays.TowerCab;

/// <summary>
/// State shared by the parts of one tower cab display: its settings, facility, airport and engine.
/// </summary>
public class TowerCabDisplayContext
{
    public TowerCabDisplayContext(TowerCabDisplaySettings displaySettings, INavDataRepository navDataRepository,
        ISessionManager sessionManager)
    {
        Settings = displaySettings;
        Artcc = sessionManager.CurrentSession!.Artcc;
        Facility = FindFacility(Artcc.Facility, Settings.FacilityId)
                   ?? throw new ApplicationException($"Facility {Settings.FacilityId} not found in ARTCC.");
        if (Facility.TowerCabConfiguration == null)
        {
            throw new InvalidProfileException("TowerCabConfiguration is null.");
        }

        var airport = navDataRepository.GetAirport(Facility.Id);
        IcaoId = airport?.IcaoId;
        TowerLocation = Configuration.TowerLocation ?? airport?.Location
                        ?? throw new ApplicationException($"No tower location for {Facility.Id}.");

        // A new display opens on the tower with the facility's default view.
        if (Settings.Center == null)
        {
            Settings.Center = TowerLocation;
            Settings.Range = Configuration.DefaultZoomRange;
            Settings.Rotation = Configuration.DefaultRotation;
        }
    }

    public TowerCabDisplaySettings Settings { get; }
    public Artcc Artcc { get; }
    public Facility Facility { get; }
    public TowerCabConfiguration Configuration => Facility.TowerCabConfiguration!;
    public string? IcaoId { get; }
    public GeoPoint TowerLocation { get; }
    public int EventScope => Settings.EventScope;

    /// <summary>
    /// Set by the view once OpenGL is ready; elements use it only from Initialize on.
    /// </summary>
    public DisplayEngine Engine { get; set; } = null!;

    public Size Size => Engine.Size;

    /// <summary>
    /// When set the visibility mask ignores the reported visibility; cleared on disconnect.
    /// </summary>
    public bool UnlimitedVisibility { get; set; }

    private static Facility? FindFacility(Facility facility, string id)
    {
        return facility.Id == id
            ? facility
            : facility.ChildFacilities.Select(c => FindFacility(c, id)).FirstOrDefault(f => f != null);
    }
}
