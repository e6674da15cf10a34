/*
 * Creates the display elements of the Stars display, seventeen types in all. Each type has its own
 * method with no arguments, so whatever an element needs must come from the factory itself. The
 * methods run from the DCB and canvas through maps, targets and tracks to status, CRDA diagrams
 * and scope markers.
 */
namespace Quamerio.Nas.Crc.Ui.Displays.Stars.Elements;

public interface IDisplayElementFactory
{
    DisplayElementDcb CreateDcb();
    DisplayElementCanvas CreateCanvas();
    DisplayElementNexrad CreateNexrad();
    DisplayElementRangeRings CreateRangeRings();
    DisplayElementVideoMaps CreateVideoMaps();
    DisplayElementCompassRose CreateCompassRose();
    DisplayElementSsa CreateSsa();
    DisplayElementPreviewArea CreatePreviewArea();
    DisplayElementRangeBearingLines CreateRangeBearingLines();
    DisplayElementMinimumSeparationData CreateMinimumSeparationData();
    DisplayElementLocationHighlight CreateLocationHighlight();
    DisplayElementGroundTargets CreateGroundTargets();
    DisplayElementGhostTracks CreateGhostTracks();
    DisplayElementTracks CreateTracks();
    DisplayElementStatus CreateStatus();
    DisplayElementCrdaDiagrams CreateCrdaDiagrams();
    DisplayElementScopeMarkers CreateScopeMarkers();
}
