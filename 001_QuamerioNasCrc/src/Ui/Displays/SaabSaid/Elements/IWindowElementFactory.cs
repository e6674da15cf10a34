/*
 * Creates eleven kinds of window element, one method per kind. Every method takes the
 * SaabSaidWindow the element is made for, and none of them has an optional parameter. The
 * interface sets no order in which the elements must be created and has no method for releasing
 * them.
 */
using Ninject;
using Ninject.Extensions.Factory;
using Ninject.Parameters;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Settings;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Windows;

namespace Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Elements;

public interface IWindowElementFactory
{
    WindowElementCanvas CreateCanvas(SaabSaidWindow window);
    WindowElementBorders CreateBorders(SaabSaidWindow window);
    WindowElementVideoMap CreateVideoMap(SaabSaidWindow window);
    WindowElementDbAreas CreateDbAreas(SaabSaidWindow window);
    WindowElementTempData CreateTempData(SaabSaidWindow window);
    WindowElementPreviewArea CreatePreviewArea(SaabSaidWindow window);
    WindowElementCoastList CreateCoastList(SaabSaidWindow window);
    WindowElementStatusText CreateStatusText(SaabSaidWindow window);
    WindowElementTargets CreateTargets(SaabSaidWindow window);
    WindowElementDcb CreateDcb(SaabSaidWindow window);
    WindowElementRangeRings CreateRangeRings(SaabSaidWindow window);
}
