/*
 * Binds the tool window, tab view model and transceiver set view model factory interfaces to
 * implementations generated by the factory extension.
 */
using Ninject.Extensions.Factory;
using Quamerio.Nas.Crc.Ui.ToolWindows;
using Quamerio.Nas.Crc.Ui.ToolWindows.MessagesArea;
using Quamerio.Nas.Crc.Ui.ToolWindows.VoiceSwitch;

namespace Quamerio.Nas.Crc.Container;

public partial class Bindings
{
    partial void LoadToolWindowBindings()
    {
        Bind<IToolWindowFactory>().ToFactory();
        Bind<ITabViewModelFactory>().ToFactory();
        Bind<ITransceiverSetViewModelFactory>().ToFactory();
    }
}
