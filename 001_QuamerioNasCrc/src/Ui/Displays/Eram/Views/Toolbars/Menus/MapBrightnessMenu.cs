/*
 * Builds a 40-button menu laid out like the geomap menu and labels each button from the active
 * geomap's BcgMenu entries. The constructor adds the buttons, labels them, then registers on the
 * event bus so that ActiveGeoMapChanged relabels them. Dispose unregisters, and Populate shows
 * buttons 0–19 or 20–39 depending on AltIsHeld.
 */
using System.Linq;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Toolbars.Buttons;
using Quamerio.Nas.Data.Facilities;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Toolbars.Menus;

public class MapBrightnessMenu : MenuBase
{
    public MapBrightnessMenu(EramDisplayContext displayContext, IButtonFactory buttonFactory) : base(displayContext, buttonFactory)
    {
        // Uses the same two-page, 20-per-page layout as GeomapMenu. Depends on MapBcg1+i being
        // consecutive enum values.
        for (var i = 0; i < 40; i++)
        {
            AddButton((ButtonType)((int)ButtonType.MapBcg1 + i), i / 10 % 2 == 0 ? 0 : 1, i % 10);
        }

        LoadGeoMap();

        EventBus.Register(this, mDisplayContext.EventScope);
    }

    public void HandleEvent(ActiveGeoMapChanged args)
    {
        LoadGeoMap();
    }

    private void LoadGeoMap()
    {
        // Falls back to the first configured geomap when no name is set or the stored name matches
        // no map. With no maps configured, the setting becomes null.
        if (DisplaySettings.ActiveGeoMap == null
            || !mDisplayContext.Facility.EramConfiguration.GeoMaps.Exists(m => m.Name == DisplaySettings.ActiveGeoMap))
        {
            DisplaySettings.ActiveGeoMap = mDisplayContext.Facility.EramConfiguration.GeoMaps.FirstOrDefault()?.Name;
        }

        var geoMap = mDisplayContext.Facility.EramConfiguration.GeoMaps.Find(m => m.Name == DisplaySettings.ActiveGeoMap);
        var i = 0;
        foreach (var button in AllButtons)
        {
            // When no map matches, geoMap is null, the chain short-circuits, and every label
            // becomes an empty string.
            button.PopulateLabel(geoMap?.BcgMenu[i] ?? "", null);
            i += 1;
        }
    }

    public override void Populate()
    {
        base.Populate();
        var i = 0;
        foreach (var button in AllButtons)
        {
            // Visibility is assigned after base.Populate returns and is recomputed only here. The
            // shown page therefore reflects AltIsHeld as of the last Populate call.
            button.Root.Visibility = (!mDisplayContext.AltIsHeld ^ i >= 20) ? Components.Visibility.Visible : Components.Visibility.Hidden;
            i += 1;
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (mIsDisposed)
        {
            return;
        }

        base.Dispose(disposing);

        if (disposing)
        {
            // Unregistering only on a disposing call balances the Register in the constructor. The
            // mIsDisposed check makes any repeated Dispose return early.
            EventBus.Unregister(this);
        }

        mIsDisposed = true;
    }
}
