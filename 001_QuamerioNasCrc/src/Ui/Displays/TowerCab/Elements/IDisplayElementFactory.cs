/*
 * Creates six tower cab display elements, each with no arguments: canvas, background images, video
 * map, status text, aircraft and visibility mask.
 */
namespace Quamerio.Nas.Crc.Ui.Displays.TowerCab.Elements;

public interface IDisplayElementFactory
{
    DisplayElementCanvas CreateDisplayElementCanvas();
    DisplayElementBackgroundImages CreateDisplayElementBackgroundImages();
    DisplayElementVideoMap CreateDisplayElementVideoMap();
    DisplayElementStatusText CreateDisplayElementStatusText();
    DisplayElementAircraft CreateDisplayElementAircraft();
    DisplayElementVisibilityMask CreateDisplayElementVisibilityMask();
}
