using Ninject;
using Quamerio.Nas.Crc.Container;
using Quamerio.Nas.Crc.Ui.Displays;
using Quamerio.Nas.Crc.Ui.Displays.Browser.Settings;

namespace Quamerio.Nas.Tests.App;

public class DisplayScopeTests
{
    [Fact]
    public void CreateDisplayViewModel_EachDisplayGetsItsOwnContextWithItsSettings()
    {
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
}
