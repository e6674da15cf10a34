using System.Reflection;
using Ninject.Activation;
using Ninject.Extensions.Factory;
using Ninject.Parameters;
using Ninject.Syntax;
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
        Bind<IDisplayViewModelFactory>().ToFactory(() => new DisplayInstanceProvider(null));
        LoadDisplayBindings();
    }

    /// <summary>
    /// One instance per display of each display's own services: the scope is the display's
    /// settings object, handed on from the display view model factory to every object it needs.
    /// </summary>
    private void LoadDisplayBindings()
    {
        Bind<Ui.Displays.Browser.BrowserDisplayContext>().ToSelf().InScope(DisplayScope);

        Bind<Ui.Displays.TowerCab.TowerCabDisplayContext>().ToSelf().InScope(DisplayScope);
        Bind<Ui.Displays.TowerCab.Input.IInputManager>().To<Ui.Displays.TowerCab.Input.InputManager>().InScope(DisplayScope);
        Bind<Ui.Displays.TowerCab.Aircraft.ITowerCabAircraftRepository>().To<Ui.Displays.TowerCab.Aircraft.TowerCabAircraftRepository>().InScope(DisplayScope);
        ToDisplayFactory(Bind<Ui.Displays.TowerCab.Elements.IDisplayElementFactory>());

        Bind<Ui.Displays.SaabSaid.PrefSets.IPrefSetRepository>().To<Ui.Displays.SaabSaid.PrefSets.PrefSetRepository>().InSingletonScope();
        Bind<Ui.Displays.SaabSaid.SaabSaidDisplayContext>().ToSelf().InScope(DisplayScope);
        Bind<Ui.Displays.SaabSaid.Windows.ISaabSaidWindowManager>().To<Ui.Displays.SaabSaid.Windows.SaabSaidWindowManager>().InScope(DisplayScope);
        Bind<Ui.Displays.SaabSaid.Input.IInputManager>().To<Ui.Displays.SaabSaid.Input.InputManager>().InScope(DisplayScope);
        Bind<Ui.Displays.SaabSaid.Targets.ISaabSaidTargetRepository>().To<Ui.Displays.SaabSaid.Targets.SaabSaidTargetRepository>().InScope(DisplayScope);
        Bind<Ui.Displays.SaabSaid.Targets.ISaabSaidTrackRepository>().To<Ui.Displays.SaabSaid.Targets.SaabSaidTrackRepository>().InScope(DisplayScope);
        Bind<Ui.Displays.SaabSaid.TempData.ISaabSaidTempDataRepository>().To<Ui.Displays.SaabSaid.TempData.SaabSaidTempDataRepository>().InScope(DisplayScope);
        Bind<Ui.Displays.SaabSaid.TempData.ISaabSaidTempDataPresetRepository>().To<Ui.Displays.SaabSaid.TempData.SaabSaidTempDataPresetRepository>().InScope(DisplayScope);
        Bind<Ui.Displays.SaabSaid.Settings.ISaabSaidUndoManager>().To<Ui.Displays.SaabSaid.Settings.SaabSaidUndoManager>().InScope(DisplayScope);
        Bind<Ui.Displays.SaabSaid.PrefSets.IPrefSetManager>().To<Ui.Displays.SaabSaid.PrefSets.PrefSetManager>().InScope(DisplayScope);
        ToDisplayFactory(Bind<Ui.Displays.SaabSaid.Windows.ISaabSaidWindowFactory>());
        ToDisplayFactory(Bind<Ui.Displays.SaabSaid.Elements.IWindowElementFactory>());
    }

    /// <summary>
    /// A factory made for one display: its provider is made in the factory's own request, so it
    /// knows the display (the extension's overload taking the request is not public).
    /// </summary>
    private static void ToDisplayFactory<T>(IBindingToSyntax<T> syntax)
    {
        Func<IContext, IInstanceProvider> provider = ctx => new DisplayInstanceProvider(DisplayScope(ctx));
        typeof(BindToExtensions).GetMethods(BindingFlags.NonPublic | BindingFlags.Static)
            .Single(m => m.Name == nameof(BindToExtensions.ToFactory) && m.IsGenericMethod && m.GetParameters().Length == 3)
            .MakeGenericMethod(typeof(T)).Invoke(null, [syntax, provider, typeof(T)]);
    }

    private static DisplaySettings? DisplayScope(IContext context) =>
        context.Parameters.OfType<DisplaySettingsArgument>().FirstOrDefault()?.Settings;

    private sealed class DisplaySettingsArgument(DisplaySettings settings)
        : TypeMatchingConstructorArgument(settings.GetType(), (_, _) => settings, true)
    {
        public DisplaySettings Settings => settings;
    }

    /// <summary>
    /// A factory of one display's objects: the display's settings (the call's own, else those of
    /// the display the factory was made for) go to every constructor down the request.
    /// </summary>
    private sealed class DisplayInstanceProvider(DisplaySettings? displaySettings) : StandardInstanceProvider
    {
        protected override IConstructorArgument[] GetConstructorArguments(MethodInfo methodInfo, object[] arguments)
        {
            var parameters = methodInfo.GetParameters();
            var settings = arguments.OfType<DisplaySettings>().FirstOrDefault() ?? displaySettings;
            var result = parameters.Select((p, i) => (p, i)).Where(x => arguments[x.i] is not DisplaySettings)
                .Select(x => (IConstructorArgument)new ConstructorArgument(x.p.Name, arguments[x.i])).ToList();
            if (settings != null)
            {
                result.Add(new DisplaySettingsArgument(settings));
            }

            return result.ToArray();
        }
    }
}
