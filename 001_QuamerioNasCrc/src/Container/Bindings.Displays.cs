/*
 * Binds the session-level dialog and profile services and, for each display type, the services
 * that exist once per open display. DisplayScope scopes the per-display services to the
 * DisplaySettings object found among a request's parameters. DisplayInstanceProvider puts that
 * object into each factory call as an inheritable DisplaySettingsArgument, so every constructor
 * resolved beneath the call sees the same settings and shares the same scoped instances.
 * ToDisplayFactory builds factories that remember the display they were made for, so objects they
 * create later land in that display's scope even when the call passes no settings.
 */
using System.Reflection;
using Ninject.Activation;
using Ninject.Infrastructure;
using Ninject.Extensions.Factory;
using Ninject.Parameters;
using Ninject.Syntax;
using Quamerio.Nas.Crc.Profiles;
using Quamerio.Nas.Crc.Ui.Dialogs;
using Quamerio.Nas.Crc.Ui.Displays;

namespace Quamerio.Nas.Crc.Container;

public partial class Bindings
{
    /// <summary>
    /// Runs from Bindings.Load within the session bindings, and ends by adding the per-display
    /// bindings, so both sets load in one pass.
    /// </summary>
    partial void LoadSessionBindings()
    {
        // These four are one instance for the whole program and are shared by every display,
        // unlike the DisplayScope bindings below.
        Bind<IProfileRepository>().To<ProfileRepository>().InSingletonScope();
        Bind<Ui.Displays.Stars.PrefSets.IPrefSetRepository>().To<Ui.Displays.Stars.PrefSets.PrefSetRepository>().InSingletonScope();
        Bind<IGlobalDialogService>().To<GlobalDialogService>().InSingletonScope();
        Bind<IClientSessionDialogService>().To<ClientSessionDialogService>().InSingletonScope();
        // ToFactory has the factory extension generate the interface's implementation; each method
        // call resolves its return type through the kernel, with the call's arguments passed by
        // parameter name.
        Bind<IDialogFactory>().ToFactory();
        Bind<IDisplayWindowFactory>().ToFactory();
        // The provider holds no display (null), so a view model's display comes only from a
        // DisplaySettings argument of the factory call. Because this provider carries no
        // per-display state, one shared provider for the binding is enough here, unlike in
        // ToDisplayFactory.
        Bind<IDisplayViewModelFactory>().ToFactory(() => new DisplayInstanceProvider(null));
        LoadDisplayBindings();
    }

    /// <summary>
    /// One instance per display of each display's own services: the scope is the display's
    /// settings object, handed on from the display view model factory to every object it needs.
    /// </summary>
    private void LoadDisplayBindings()
    {
        // Each InScope(DisplayScope) binding caches one instance per DisplaySettings object. Two
        // requests carrying the same settings get the same context, and requests for another
        // display get their own. A request with no settings gets null as its scope, which Ninject
        // treats as transient, so it gets a new instance each time.
        Bind<Ui.Displays.Browser.BrowserDisplayContext>().ToSelf().InScope(DisplayScope);

        Bind<Ui.Displays.TowerCab.TowerCabDisplayContext>().ToSelf().InScope(DisplayScope);
        Bind<Ui.Displays.TowerCab.Input.IInputManager>().To<Ui.Displays.TowerCab.Input.InputManager>().InScope(DisplayScope);
        Bind<Ui.Displays.TowerCab.Aircraft.ITowerCabAircraftRepository>().To<Ui.Displays.TowerCab.Aircraft.TowerCabAircraftRepository>().InScope(DisplayScope);
        // Display element factories go through ToDisplayFactory rather than plain ToFactory, so
        // elements created later still receive this display's settings and scoped services.
        ToDisplayFactory(Bind<Ui.Displays.TowerCab.Elements.IDisplayElementFactory>());

        Bind<Ui.Displays.Eram.EramDisplayContext>().ToSelf().InScope(DisplayScope);
        Bind<Ui.Displays.Eram.Input.IInputManager>().To<Ui.Displays.Eram.Input.InputManager>().InScope(DisplayScope);
        Bind<Ui.Displays.Eram.Input.IMcaManager>().To<Ui.Displays.Eram.Input.McaManager>().InScope(DisplayScope);
        Bind<Ui.Displays.Eram.Input.IAutoRepeatManager>().To<Ui.Displays.Eram.Input.AutoRepeatManager>().InScope(DisplayScope);
        Bind<Ui.Displays.Eram.ISectorConfigurationManager>().To<Ui.Displays.Eram.SectorConfigurationManager>().InScope(DisplayScope);
        Bind<Ui.Displays.Eram.Tracks.ITrackRepository>().To<Ui.Displays.Eram.Tracks.TrackRepository>().InScope(DisplayScope);
        Bind<Ui.Displays.Eram.Tracks.ITrackManager>().To<Ui.Displays.Eram.Tracks.TrackManager>().InScope(DisplayScope);
        Bind<Ui.Displays.Eram.Targets.IGroundTargetRepository>().To<Ui.Displays.Eram.Targets.GroundTargetRepository>().InScope(DisplayScope);
        Bind<Ui.Displays.Eram.Targets.IRadarTargetRepository>().To<Ui.Displays.Eram.Targets.RadarTargetRepository>().InScope(DisplayScope);
        Bind<Ui.Displays.Eram.Targets.IRadarTargetHistoryRepository>().To<Ui.Displays.Eram.Targets.RadarTargetHistoryRepository>().InScope(DisplayScope);
        Bind<Ui.Displays.Eram.Styles.IStyleManager>().To<Ui.Displays.Eram.Styles.StyleManager>().InScope(DisplayScope);
        Bind<Ui.Displays.Eram.CrrGroups.ICrrGroupManager>().To<Ui.Displays.Eram.CrrGroups.CrrGroupManager>().InScope(DisplayScope);
        Bind<Ui.Displays.Eram.CrrGroups.ICrrGroupRepository>().To<Ui.Displays.Eram.CrrGroups.CrrGroupRepository>().InScope(DisplayScope);
        Bind<Ui.Displays.Eram.DataBlocks.IDataBlockRepository>().To<Ui.Displays.Eram.DataBlocks.DataBlockRepository>().InScope(DisplayScope);
        Bind<Ui.Displays.Eram.GeoMaps.IGeoMapLoader>().To<Ui.Displays.Eram.GeoMaps.GeoMapLoader>().InScope(DisplayScope);
        Bind<Ui.Displays.Eram.RouteLines.IRouteLineRepository>().To<Ui.Displays.Eram.RouteLines.RouteLineRepository>().InScope(DisplayScope);
        Bind<Ui.Displays.Eram.ShortTermConflicts.IShortTermConflictRepository>().To<Ui.Displays.Eram.ShortTermConflicts.ShortTermConflictRepository>().InScope(DisplayScope);
        Bind<Ui.Displays.Eram.Views.Toolbars.Buttons.IButtonFactory>().To<Ui.Displays.Eram.Views.Toolbars.Buttons.ButtonFactory>().InScope(DisplayScope);
        ToDisplayFactory(Bind<Ui.Displays.Eram.Views.IViewFactory>());
        ToDisplayFactory(Bind<Ui.Displays.Eram.Views.DataBlocks.IDataBlockRenderObjectFactory>());
        ToDisplayFactory(Bind<Ui.Displays.Eram.Views.Toolbars.Buttons.IMenuFactory>());
        ToDisplayFactory(Bind<Ui.Displays.Eram.Views.Toolbars.Buttons.IButtonSubFactory>());
        ToDisplayFactory(Bind<Ui.Displays.Eram.ScopeMarkers.IScopeMarkerFactory>());

        Bind<Ui.Displays.Stars.StarsDisplayContext>().ToSelf().InScope(DisplayScope);
        Bind<Ui.Displays.Stars.Configuration.IStarsConfigurationManager>().To<Ui.Displays.Stars.Configuration.StarsConfigurationManager>().InScope(DisplayScope);
        Bind<Ui.Displays.Stars.Consolidation.IConsolidationManager>().To<Ui.Displays.Stars.Consolidation.ConsolidationManager>().InScope(DisplayScope);
        Bind<Ui.Displays.Stars.Coordination.ICoordinationListManager>().To<Ui.Displays.Stars.Coordination.CoordinationListManager>().InScope(DisplayScope);
        Bind<Ui.Displays.Stars.Coordination.ICoordinationListRepository>().To<Ui.Displays.Stars.Coordination.CoordinationListRepository>().InScope(DisplayScope);
        Bind<Ui.Displays.Stars.Crda.ICrdaManager>().To<Ui.Displays.Stars.Crda.CrdaManager>().InScope(DisplayScope);
        Bind<Ui.Displays.Stars.Crda.IGhostTrackRepository>().To<Ui.Displays.Stars.Crda.GhostTrackRepository>().InScope(DisplayScope);
        Bind<Ui.Displays.Stars.GroundTargets.IGroundTargetRepository>().To<Ui.Displays.Stars.GroundTargets.GroundTargetRepository>().InScope(DisplayScope);
        Bind<Ui.Displays.Stars.IAudibleAlertManager>().To<Ui.Displays.Stars.AudibleAlertManager>().InScope(DisplayScope);
        Bind<Ui.Displays.Stars.Input.IInputManager>().To<Ui.Displays.Stars.Input.InputManager>().InScope(DisplayScope);
        Bind<Ui.Displays.Stars.Input.ILineNumberRepository>().To<Ui.Displays.Stars.Input.LineNumberRepository>().InScope(DisplayScope);
        Bind<Ui.Displays.Stars.PrefSets.IPrefSetManager>().To<Ui.Displays.Stars.PrefSets.PrefSetManager>().InScope(DisplayScope);
        Bind<Ui.Displays.Stars.ShortTermConflicts.IShortTermConflictManager>().To<Ui.Displays.Stars.ShortTermConflicts.ShortTermConflictManager>().InScope(DisplayScope);
        Bind<Ui.Displays.Stars.ShortTermConflicts.IShortTermConflictRepository>().To<Ui.Displays.Stars.ShortTermConflicts.ShortTermConflictRepository>().InScope(DisplayScope);
        Bind<Ui.Displays.Stars.Tcps.ITcpRepository>().To<Ui.Displays.Stars.Tcps.TcpRepository>().InScope(DisplayScope);
        Bind<Ui.Displays.Stars.Tracks.ITrackManager>().To<Ui.Displays.Stars.Tracks.TrackManager>().InScope(DisplayScope);
        Bind<Ui.Displays.Stars.Tracks.ITrackRepository>().To<Ui.Displays.Stars.Tracks.TrackRepository>().InScope(DisplayScope);
        ToDisplayFactory(Bind<Ui.Displays.Stars.Coordination.ICoordinationListFactory>());
        ToDisplayFactory(Bind<Ui.Displays.Stars.Elements.IDisplayElementFactory>());
        ToDisplayFactory(Bind<Ui.Displays.Stars.ScopeMarkers.IScopeMarkerFactory>());
        ToDisplayFactory(Bind<Ui.Displays.Stars.SystemLists.ISystemListFactory>());

        Bind<Ui.Displays.Asdex.AsdexDisplayContext>().ToSelf().InScope(DisplayScope);
        Bind<Ui.Displays.Asdex.Input.IInputManager>().To<Ui.Displays.Asdex.Input.InputManager>().InScope(DisplayScope);
        Bind<Ui.Displays.Asdex.PrefSets.IPrefSetManager>().To<Ui.Displays.Asdex.PrefSets.PrefSetManager>().InScope(DisplayScope);
        Bind<Ui.Displays.Asdex.PrefSets.IPrefSetRepository>().To<Ui.Displays.Asdex.PrefSets.PrefSetRepository>().InScope(DisplayScope);
        Bind<Ui.Displays.Asdex.SafetyLogic.IAsdexSafetyLogicConfigurationRepository>().To<Ui.Displays.Asdex.SafetyLogic.AsdexSafetyLogicConfigurationRepository>().InScope(DisplayScope);
        Bind<Ui.Displays.Asdex.Settings.IAsdexUndoManager>().To<Ui.Displays.Asdex.Settings.AsdexUndoManager>().InScope(DisplayScope);
        // Although it sits in the Ui.Sounds namespace, the ASDE-X aural alert manager is still one
        // per display.
        Bind<Ui.Sounds.IAsdexAuralAlertManager>().To<Ui.Sounds.AsdexAuralAlertManager>().InScope(DisplayScope);
        Bind<Ui.Displays.Asdex.SafetyLogic.IAsdexAlertRepository>().To<Ui.Displays.Asdex.SafetyLogic.AsdexAlertRepository>().InScope(DisplayScope);
        Bind<Ui.Displays.Asdex.SafetyLogic.IAsdexHoldBarsRepository>().To<Ui.Displays.Asdex.SafetyLogic.AsdexHoldBarsRepository>().InScope(DisplayScope);
        Bind<Ui.Displays.Asdex.Targets.IAsdexTargetRepository>().To<Ui.Displays.Asdex.Targets.AsdexTargetRepository>().InScope(DisplayScope);
        Bind<Ui.Displays.Asdex.Targets.IAsdexTrackRepository>().To<Ui.Displays.Asdex.Targets.AsdexTrackRepository>().InScope(DisplayScope);
        Bind<Ui.Displays.Asdex.TempData.IAsdexTempDataRepository>().To<Ui.Displays.Asdex.TempData.AsdexTempDataRepository>().InScope(DisplayScope);
        Bind<Ui.Displays.Asdex.TempData.IAsdexTempDataPresetRepository>().To<Ui.Displays.Asdex.TempData.AsdexTempDataPresetRepository>().InScope(DisplayScope);
        Bind<Ui.Displays.Asdex.Windows.IAsdexWindowManager>().To<Ui.Displays.Asdex.Windows.AsdexWindowManager>().InScope(DisplayScope);
        ToDisplayFactory(Bind<Ui.Displays.Asdex.Windows.IAsdexWindowFactory>());
        ToDisplayFactory(Bind<Ui.Displays.Asdex.Elements.IWindowElementFactory>());

        Bind<Ui.Displays.SaabSaid.SaabSaidDisplayContext>().ToSelf().InScope(DisplayScope);
        Bind<Ui.Displays.SaabSaid.Input.IInputManager>().To<Ui.Displays.SaabSaid.Input.InputManager>().InScope(DisplayScope);
        Bind<Ui.Displays.SaabSaid.PrefSets.IPrefSetManager>().To<Ui.Displays.SaabSaid.PrefSets.PrefSetManager>().InScope(DisplayScope);
        // Unlike the other SaabSaid services, this repository is a single instance shared by every
        // SaabSaid display.
        Bind<Ui.Displays.SaabSaid.PrefSets.IPrefSetRepository>().To<Ui.Displays.SaabSaid.PrefSets.PrefSetRepository>().InSingletonScope();
        Bind<Ui.Displays.SaabSaid.Settings.ISaabSaidUndoManager>().To<Ui.Displays.SaabSaid.Settings.SaabSaidUndoManager>().InScope(DisplayScope);
        Bind<Ui.Displays.SaabSaid.Targets.ISaabSaidTargetRepository>().To<Ui.Displays.SaabSaid.Targets.SaabSaidTargetRepository>().InScope(DisplayScope);
        Bind<Ui.Displays.SaabSaid.Targets.ISaabSaidTrackRepository>().To<Ui.Displays.SaabSaid.Targets.SaabSaidTrackRepository>().InScope(DisplayScope);
        Bind<Ui.Displays.SaabSaid.TempData.ISaabSaidTempDataPresetRepository>().To<Ui.Displays.SaabSaid.TempData.SaabSaidTempDataPresetRepository>().InScope(DisplayScope);
        Bind<Ui.Displays.SaabSaid.TempData.ISaabSaidTempDataRepository>().To<Ui.Displays.SaabSaid.TempData.SaabSaidTempDataRepository>().InScope(DisplayScope);
        Bind<Ui.Displays.SaabSaid.Windows.ISaabSaidWindowManager>().To<Ui.Displays.SaabSaid.Windows.SaabSaidWindowManager>().InScope(DisplayScope);
        ToDisplayFactory(Bind<Ui.Displays.SaabSaid.Windows.ISaabSaidWindowFactory>());
        ToDisplayFactory(Bind<Ui.Displays.SaabSaid.Elements.IWindowElementFactory>());
    }

    /// <summary>
    /// A factory made for one display: its provider is made in the factory's own request, so it
    /// knows the display (the extension's overload taking the request is not public).
    /// </summary>
    private static void ToDisplayFactory<T>(IBindingToSyntax<T> syntax)
    {
        // DisplayScope(ctx) runs in the context that resolves the factory itself, so the provider
        // captures the settings of the display whose object asked for the factory; it is null when
        // that request had none.
        Func<IContext, IInstanceProvider> provider = ctx => new DisplayInstanceProvider(DisplayScope(ctx));
        // Snapshot of the existing IInstanceProvider bindings, so the one added by the ToFactory
        // call can be found by difference afterwards; Single throws if the call adds none or more
        // than one.
        var before = syntax.Kernel.GetBindings(typeof(IInstanceProvider)).ToList();
        // Reflection reaches the non-public generic ToFactory overload that takes the binding
        // syntax, a provider callback on IContext and the factory type. Single makes loading throw
        // if that overload is missing or ambiguous.
        typeof(BindToExtensions).GetMethods(BindingFlags.NonPublic | BindingFlags.Static)
            .Single(m => m.Name == nameof(BindToExtensions.ToFactory) && m.IsGenericMethod && m.GetParameters().Length == 3)
            .MakeGenericMethod(typeof(T)).Invoke(null, [syntax, provider, typeof(T)]);
        // The extension keeps one provider per binding, which would hold the first display for all.
        syntax.Kernel.GetBindings(typeof(IInstanceProvider)).Except(before).Single().ScopeCallback = StandardScopeCallbacks.Transient;
    }

    /// <summary>
    /// Returns the settings from the first DisplaySettingsArgument among the context's parameters,
    /// which include inherited ones from parent requests; returns null when there is none.
    /// </summary>
    private static DisplaySettings? DisplayScope(IContext context) =>
        context.Parameters.OfType<DisplaySettingsArgument>().FirstOrDefault()?.Settings;

    /// <summary>
    /// A constructor argument that fills any constructor parameter of the settings' runtime type
    /// with the settings object. The true flag makes it inherited, so it travels from the factory
    /// call to every nested dependency and also feeds DisplayScope.
    /// </summary>
    private sealed class DisplaySettingsArgument(DisplaySettings settings)
        : TypeMatchingConstructorArgument(settings.GetType(), (_, _) => settings, true)
    {
        /// <summary>
        /// Exposes the captured settings so DisplayScope can read them back from the parameter
        /// list.
        /// </summary>
        public DisplaySettings Settings => settings;
    }

    /// <summary>
    /// A factory of one display's objects: the display's settings (the call's own, else those of
    /// the display the factory was made for) go to every constructor down the request.
    /// </summary>
    private sealed class DisplayInstanceProvider(DisplaySettings? displaySettings) : StandardInstanceProvider
    {
        /// <summary>
        /// The factory proxy calls this for each method call: methodInfo is the factory method, and
        /// arguments holds its call values, index for index.
        /// </summary>
        protected override IConstructorArgument[] GetConstructorArguments(MethodInfo methodInfo, object[] arguments)
        {
            var parameters = methodInfo.GetParameters();
            // The call's own DisplaySettings wins over the one captured when the factory was made.
            // OfType skips nulls, so a null settings argument also falls back to the captured one.
            var settings = arguments.OfType<DisplaySettings>().FirstOrDefault() ?? displaySettings;
            // Every argument that is not a DisplaySettings becomes a ConstructorArgument matched
            // by the factory parameter's name, and a null argument is passed as null under its
            // name. The settings are left out here and added below as a DisplaySettingsArgument,
            // so they match by type at any depth instead of by one parameter name.
            var result = parameters.Select((p, i) => (p, i)).Where(x => arguments[x.i] is not DisplaySettings)
                .Select(x => (IConstructorArgument)new ConstructorArgument(x.p.Name, arguments[x.i])).ToList();
            // With no settings from either the call or the factory, nothing is added. The request
            // then has no DisplaySettingsArgument, DisplayScope yields null, and display-scoped
            // services are not shared.
            if (settings != null)
            {
                result.Add(new DisplaySettingsArgument(settings));
            }

            return result.ToArray();
        }
    }
}
