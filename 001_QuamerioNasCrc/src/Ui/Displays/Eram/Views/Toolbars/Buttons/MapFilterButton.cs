/*
 * A toggle button that switches one map filter on or off and labels itself from the active
 * geomap's filter menu. A pick toggles this filter in DisplaySettings.MapFilters, and IsActive
 * reads the same filter to show the button's state. The label is loaded in the constructor and
 * loaded again whenever ActiveGeoMapChanged arrives on the event bus.
 */
using System;
using System.Linq;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Settings;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Styles;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Toolbars.Buttons;

public class MapFilterButton : ToggleButton
{
    protected override Action<bool> PickAction => _ =>
    {
        DisplaySettings.MapFilters = DisplaySettings.MapFilters.Toggle(Type.ToMapFilter());
    };

    public MapFilterButton(ButtonType type, int subLevel, TearoffBase tearoff, IStyleManager styles, EramDisplayContext displayContext, IMenuFactory menuFactory)
    : base(type, subLevel, tearoff, styles, displayContext, menuFactory)
    {
        LoadGeoMap();
        EventBus.Register(this, EventScope);
        mIsRegisteredWithEventBus = true;
    }

    public void HandleEvent(ActiveGeoMapChanged _)
    {
        LoadGeoMap();
    }

    private void LoadGeoMap()
    {
        // If no geomap is active, or the named one is not in the facility configuration, the first
        // geomap becomes active, or null when the list is empty.
        if (DisplaySettings.ActiveGeoMap == null || !mDisplayContext.Facility.EramConfiguration.GeoMaps.Exists(m => m.Name == DisplaySettings.ActiveGeoMap))
        {
            DisplaySettings.ActiveGeoMap = mDisplayContext.Facility.EramConfiguration.GeoMaps.FirstOrDefault()?.Name;
        }

        var geoMap = mDisplayContext.Facility.EramConfiguration.GeoMaps.Find(m => m.Name == DisplaySettings.ActiveGeoMap);

        // The filter's index picks its entry in the geomap's filter menu; with no geomap, both
        // label lines are empty.
        int index = Type.ToMapFilter().ToInt();
        PopulateLabel(geoMap?.FilterMenu[index].LabelLine1 ?? "", geoMap?.FilterMenu[index].LabelLine2 ?? "");
    }
    protected override bool IsActive()
    {
        return DisplaySettings.MapFilters.IsSet(Type.ToMapFilter());
    }
}
