using Ninject.Extensions.Factory;
using Quamerio.Nas.Crc.Profiles;
using Quamerio.Nas.Crc.Ui.Dialogs;
using Quamerio.Nas.Crc.Ui.Displays;

namespace Quamerio.Nas.Crc.Container;

public partial class Bindings
{
    partial void LoadSessionBindings()
    {
        Bind<IProfileRepository>().To<ProfileRepository>().InSingletonScope();
        Bind<Ui.Displays.Stars.PrefSets.IPrefSetRepository>().To<Ui.Displays.Stars.PrefSets.PrefSetRepository>().InSingletonScope();
        Bind<IGlobalDialogService>().To<GlobalDialogService>().InSingletonScope();
        Bind<IClientSessionDialogService>().To<ClientSessionDialogService>().InSingletonScope();
        Bind<IDialogFactory>().ToFactory();
        Bind<IDisplayWindowFactory>().ToFactory();
        Bind<IDisplayViewModelFactory>().ToFactory();
    }
}
