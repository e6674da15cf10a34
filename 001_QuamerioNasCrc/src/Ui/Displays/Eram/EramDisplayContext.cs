using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.Profiles;
using Quamerio.Nas.Crc.Sessions;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Settings;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Toolbars.Buttons;
using Quamerio.Nas.Data.Facilities;
using Quamerio.Nas.Render.Engine;
using ArtccExtensions = Quamerio.Nas.Data.Facilities.ArtccExtensions;
using System.Drawing;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram;

/// <summary>
/// Builds the display's view of the session: resolves the facility for these settings and fills in
/// defaults the settings lack, writing them back into the settings object.
/// </summary>
public class EramDisplayContext
{
    public EramDisplayContext(EramDisplaySettings displaySettings, ISessionManager sessionManager)
    {
        Artcc = sessionManager.CurrentSession.Artcc;
        Settings = displaySettings;
        // Construction fails fast when the facility id is not in the ARTCC or has no ERAM
        // configuration, so later members can rely on Facility and its EramConfiguration being
        // non-null.
        Facility = ArtccExtensions.FindFacility(Artcc, Settings.FacilityId) ?? throw new ApplicationException("Facility " + Settings.FacilityId + " not found in ARTCC.");

        if (Facility.EramConfiguration == null)
        {
            throw new InvalidProfileException("EramConfiguration is null.");
        }

        // A missing center defaults to the mean of the ARTCC visibility centers; with centers at
        // latitudes 30 and 40 the center latitude is 35. Average throws on an empty list.
        if (Settings.Center == null)
            Settings.Center = new(Artcc.VisibilityCenters.Average(v => v.Lat), Artcc.VisibilityCenters.Average(v => v.Lon));

        // Precedence lists are seeded only when empty, so a saved custom order is kept; the seeded
        // order follows the enum's declared order.
        if (Settings.OpaqueGroupDisplayPrecedences.Count == 0)
        {
            Settings.OpaqueGroupDisplayPrecedences.AddRange(Enum.GetValues(typeof(DisplayPrecedenceManager.DisplayPrecedence))
                .Cast<DisplayPrecedenceManager.DisplayPrecedence>()
                .Where(p => p.IsOpaqueView())
                .Select(p => new DisplayPrecedenceManager.DisplayPrecedenceSpec(p)));
        }

        if (Settings.SemiTransparentGroupDisplayPrecedences.Count == 0)
        {
            Settings.SemiTransparentGroupDisplayPrecedences.AddRange(Enum.GetValues(typeof(DisplayPrecedenceManager.DisplayPrecedence))
                .Cast<DisplayPrecedenceManager.DisplayPrecedence>()
                .Where(p => p.IsSemiTransparentView())
                .Select(p => new DisplayPrecedenceManager.DisplayPrecedenceSpec(p)));
        }

        // if there is not a tearoff for the control menu, add it
        if (!Settings.Tearoffs.Exists(t => t is ButtonTearoff { Type: ButtonType.ToolbarControlMenu }))
        {
            // Adds the control menu tearoff at offset (90, 71) from the top left, so the display
            // always has one even if settings lost it.
            Settings.Tearoffs.Add(new ButtonTearoff(ButtonType.ToolbarControlMenu, new AnchoredLocation(new(90, 71), Anchor.TopLeft)));
        }
    }

    public Artcc Artcc { get; }
    public Facility Facility { get; }
    public EramDisplaySettings Settings { get; }

    /// <summary>
    /// Size and HasKeyboardFocus read Engine, which is assigned after construction; using them
    /// before that throws.
    /// </summary>
    public Size Size => Engine.Size;

    public int EventScope => Settings.EventScope;

    public bool DeletingTearoffs { get; set; }
    public DisplayEngine Engine { get; set; }

    public bool HasKeyboardFocus => Engine.HasKeyboardFocus;

    /// <summary>
    /// The top line of the preview area.
    /// This should be set whever the DisplayPrecedenceManager updates the z-index for the preview area line.
    /// </summary>
    public int PreviewAreaTopLine { get; set; }

    /// <summary>
    /// The bottom line of the preview area.
    /// This should be set whever the DisplayPrecedenceManager updates the z-index for the preview area line.
    /// </summary>
    public int PreviewAreaBottomLine { get; set; }

    /// <summary>
    /// The height of the toolbar.
    /// </summary>
    public int ToolbarHeight { get; set; }

    /// <summary>
    /// Whether the Alt key is currently held
    /// </summary>
    public bool AltIsHeld { get; set; }

    /// <summary>
    /// Maps the cursor size setting 1 to 5 onto a square pixel size; any other value throws, so the
    /// setting must stay in that range.
    /// </summary>
    public Size GetCursorSize()
    {
        return Settings.CursorSize switch
        {
            1 => new(15, 15),
            2 => new(18, 18),
            3 => new(23, 23),
            4 => new(27, 27),
            5 => new(31, 31),
            _ => throw new ApplicationException($"Invalid cursor size: {Settings.CursorSize}"),
        };
    }
}
