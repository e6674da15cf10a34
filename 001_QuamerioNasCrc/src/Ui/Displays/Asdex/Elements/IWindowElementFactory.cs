/*
 * Creates the window elements of an AsdexWindow: each of the twelve methods takes the window and
 * returns one element type. Ninject's factory extension, imported here, can implement such
 * factories by resolving each return type and passing the window to its constructor by parameter
 * name.
 */
namespace Quamerio.Nas.Crc.Ui.Displays.Asdex.Elements;

using Ninject.Extensions.Factory;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.Windows;

public interface IWindowElementFactory
{
    public WindowElementCanvas CreateCanvas(AsdexWindow window);
    public WindowElementBorders CreateBorders(AsdexWindow window);
    public WindowElementSafetyLogicRunways CreateSafetyLogicRunways(AsdexWindow window);
    public WindowElementVideoMap CreateVideoMap(AsdexWindow window);
    public WindowElementDbAreas CreateDbAreas(AsdexWindow window);
    public WindowElementTempData CreateTempData(AsdexWindow window);
    public WindowElementPreviewArea CreatePreviewArea(AsdexWindow window);
    public WindowElementAlertMessage CreateAlertMessage(AsdexWindow window);
    public WindowElementCoastList CreateCoastList(AsdexWindow window);
    public WindowElementStatusText CreateStatusText(AsdexWindow window);
    public WindowElementTargets CreateTargets(AsdexWindow window);
    public WindowElementDcb CreateDcb(AsdexWindow window);
}
