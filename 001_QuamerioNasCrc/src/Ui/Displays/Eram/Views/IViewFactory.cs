/*
 * Declares one parameterless Create method per view type, running from the canvas and geomaps
 * through lists, menus, popups, toolbars and data blocks to the altitude, speed, heading and
 * free-form text menus. Each call returns a concrete view type, so a parent view can ask this
 * factory for its subviews instead of constructing them. This interface does not fix whether a
 * call returns a new instance or a shared one.
 */
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.DataBlocks;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.DataBlocks.FdbMenus;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Lists;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Menus;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Popups;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Toolbars;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Quamerio;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views;

/// <summary>
/// The view factory allows complex views to have their subviews created using subview factories.
/// This also allows the subviews to access the relevant data for themselves.
/// </summary>
public interface IViewFactory
{
    ViewCanvas CreateCanvas();

    ViewGeoMaps CreateGeoMaps();

    ViewNexrad CreateNexrad();

    ViewScopeMarkers CreateScopeMarkers();

    ViewRouteLines CreateRouteLines();

    ViewAsrSites CreateAsrSites();

    ViewLocationHighlight CreateLocationHighlight();

    /// <summary>
    /// CreateNoRadarData returns a general ViewBannerMessage rather than a view type of its own.
    /// </summary>
    ViewBannerMessage CreateNoRadarData();

    ViewGroundTargets CreateGroundTargets();

    ViewBeaconCodeList CreateBeaconCodeList();

    /// <summary>
    /// Each list view has a separate Create method for its menu; the weather report, altimeter,
    /// Crr, checklist, time, response area and Mca views follow the same pattern below.
    /// </summary>
    ViewBeaconCodeViewMenu CreateBeaconCodeListMenu();

    ViewWeatherStationReport CreateWeatherReportList();

    ViewWeatherStationReportViewMenu CreateWeatherReportMenu();

    ViewAltimeterSettings CreateAltimeterList();

    ViewAltimeterSettingsViewMenu CreateAltimeterSettingsMenu();

    ViewPopup CreatePopup();

    ViewCrr CreateCrr();

    ViewCrrViewMenu CreateCrrMenu();

    ViewPointoutAcknowledgePopup CreatePointouts();

    ViewChecklist CreateChecklist();

    ViewChecklistViewMenu CreateChecklistMenu();

    ViewRadarTargets CreateRadarTargets();

    ViewRadarTargetHistories CreateRadarTargetHistories();

    ViewDataBlocks CreateDataBlocks();

    ViewDris CreateDris();

    ViewToolbars CreateToolbars();

    ViewTearoffs CreateTearoffs();

    ViewTime CreateTime();

    ViewTimeViewMenu CreateTimeMenu();

    ViewRa CreateRa();

    ViewResponseAreaViewMenu CreateResponseAreaMenu();

    ViewMca CreateMca();

    ViewMcaViewMenu CreateMcaMenu();

    ViewCrrFixes CreateCrrFixes();

    ViewAltitudeMenu CreateAltitudeMenu();

    ViewSpeedMenu CreateSpeedMenu();

    ViewHeadingMenu CreateHeadingMenu();

    ViewFreeFormTextMenu CreateFreeFormTextMenu();
}
