/*
 * Checks that displays are isolated. The view model factory gives each display its own context
 * holding the very settings object passed in. Each display's element factory creates elements
 * bound to that display's context, which is read from the private mDisplayContext field by
 * reflection.
 */
using System.Reflection;
using Avalonia.Headless.XUnit;
using Ninject;
using Quamerio.Nas.Crc.Container;
using Quamerio.Nas.Crc.Ui.Displays;
using Quamerio.Nas.Crc.Ui.Displays.Browser.Settings;
using Quamerio.Nas.Crc.Ui.Displays.TowerCab.Elements;
using Quamerio.Nas.Crc.Ui.Displays.TowerCab.Settings;
using Quamerio.Nas.Tests.TowerCab;

namespace Quamerio.Nas.Tests.App;

[Collection("App")]
public class DisplayScopeTests
{
    [Fact]
    public void CreateDisplayViewModel_EachDisplayGetsItsOwnContextWithItsSettings()
    {
        // A kernel of its own, disposed at the end, is enough here because no session is needed.
        using var kernel = new StandardKernel(new Bindings());
        var factory = kernel.Get<IDisplayViewModelFactory>();
        var first = new BrowserDisplaySettings { InitialUrl = "http://127.0.0.1/a" };
        var second = new BrowserDisplaySettings { InitialUrl = "http://127.0.0.1/b" };

        var a = factory.CreateBrowserDisplayViewModel(first);
        var b = factory.CreateBrowserDisplayViewModel(second);

        Assert.Same(first, a.DisplayContext.Settings);
        Assert.Same(second, b.DisplayContext.Settings);
        Assert.NotSame(a.DisplayContext, b.DisplayContext);
    }

    [AvaloniaFact]
    public async Task DisplayFactory_CreatesObjectsInTheDisplayItWasMadeFor()
    {
        // Tower-cab displays need a running session on the shared app kernel. The session is ended
        // at the end so later tests in the collection start without one.
        await TowerSession.Start();
        var factory = AppKernel.Kernel.Get<IDisplayViewModelFactory>();
        var first = factory.CreateTowerCabDisplayViewModel(new TowerCabDisplaySettings { FacilityId = "QMR" });
        var second = factory.CreateTowerCabDisplayViewModel(new TowerCabDisplaySettings { FacilityId = "QMR" });

        // The field is non-public, so it is read by reflection. If it were renamed, the
        // null-forgiving value would fail at GetValue.
        var context = typeof(BaseDisplayElement).GetField("mDisplayContext", BindingFlags.NonPublic | BindingFlags.Instance)!;
        Assert.Same(first.DisplayContext, context.GetValue(first.DisplayElementFactory.CreateDisplayElementVideoMap()));
        Assert.Same(second.DisplayContext, context.GetValue(second.DisplayElementFactory.CreateDisplayElementVideoMap()));
        await TowerSession.Sessions.EndSession(false);
    }
}
