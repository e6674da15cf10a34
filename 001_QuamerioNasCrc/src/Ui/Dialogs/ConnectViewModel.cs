/*
 * Prepares a connect dialog from the current session and sends the connect request. The
 * constructor gathers the enabled environments, the STARS areas that have positions (only when the
 * primary display is STARS) and a filtered, sorted list of positions, then preselects a position,
 * role, rating and environment from the profile or the saved STARS display settings.
 * HandleStarsAreaSelectedCommand rebuilds the position list whenever the chosen area changes.
 * ConnectCommand runs Connect, which checks the chosen position against the primary display type
 * and may move an existing STARS display to that position. Connect then invokes CloseView and
 * sends a Command through the command bus.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using PropertyChanged;
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.CommandProcessing;
using Quamerio.Nas.Crc.Commands.Connect;
using Quamerio.Nas.Crc.NasData;
using Quamerio.Nas.Crc.Sessions;
using Quamerio.Nas.Crc.Ui.Commands;
using Quamerio.Nas.Crc.Ui.Displays.Stars.Settings;
using Quamerio.Nas.Crc.Ui.ViewModels;
using Quamerio.Nas.Crc.Ui.Windows;
using Quamerio.Nas.Data.Facilities;
using Quamerio.Nas.Render.Engine;

namespace Quamerio.Nas.Crc.Ui.Dialogs
{
    /// <summary>
    /// PropertyChanged.Fody weaves change notification into the settable properties, so the view
    /// sees values assigned later by the area handler and by Connect.
    /// </summary>
    [AddINotifyPropertyChangedInterface]
    public class ConnectViewModel : IViewCloser
    {
        private readonly ICommandBus mCommandBus;
        private readonly ISessionManager mSessionManager;
        private readonly IGlobalDialogService mDialogService;

        public bool PrimaryDisplayIsStars { get; private set; }
        public StarsArea? SelectedStarsArea { get; set; }
        public ObservableCollection<PositionViewModel> Positions { get; set; } = [];
        public PositionViewModel? SelectedPosition { get; set; }
        public PositionRole Role { get; set; }
        public NetworkRating NetworkRating { get; set; }
        public NasEnvironment SelectedEnvironment { get; set; } = null!;
        /// <summary>
        /// Holds only the areas that at least one position of the primary facility points to by
        /// AreaId, so an area with no positions is never offered.
        /// </summary>
        public ObservableCollection<StarsArea> StarsAreas { get; } = [];
        /// <summary>
        /// The view is expected to assign this; Connect calls it only if it is set, before sending
        /// the command.
        /// </summary>
        public Action? CloseView { get; set; }

        public IRelayCommand HandleStarsAreaSelectedCommand { get; }
        public IAsyncCommand ConnectCommand { get; }

        public List<NasEnvironment> Environments { get; } = [];

        public ConnectViewModel(
            INasConfigurationProvider nasConfigurationProvider,
            ICommandBus commandBus,
            ISessionManager sessionManager,
            IGlobalDialogService dialogService
        )
        {
            mCommandBus = commandBus;
            mSessionManager = sessionManager;
            mDialogService = dialogService;

            // Disabled environments are dropped here, so neither the list nor the fallback to the
            // first environment can pick one.
            Environments.AddRange(nasConfigurationProvider.GetEnvironments().Where(e => !e.IsDisabled));

            var session = mSessionManager.CurrentSession;

            PrimaryDisplayIsStars = session.PrimaryDisplayType == DisplayType.Stars;

            if (PrimaryDisplayIsStars)
            {
                var facility = session.Artcc.GetStarsFacility(session.PrimaryFacility);

                if (facility is not null)
                {
                    facility.StarsConfiguration.Areas
                        .Where(a => session.PrimaryFacility.Positions.Exists(p => p.StarsConfiguration?.AreaId == a.Id))
                        .ToList().ForEach(a =>
                        {
                            StarsAreas.Add(a);
                        });

                    // The cast relies on the primary display being STARS, which the enclosing
                    // check guarantees.
                    SelectedStarsArea = StarsAreas.FirstOrDefault(a => a.Id == ((StarsDisplaySettings) session.PrimaryDisplaySettings).AreaId);
                }
            }

            // OrderBy(!Starred) puts starred positions first, because false sorts before true;
            // positions "B" (starred), "A" and "C" come out as B, A, C.
            foreach (var position in session.PrimaryFacility.Positions.OrderBy(p => !p.Starred).ThenBy(p => p.Name))
            {
                // ERAM positions are listed only when the primary display is ERAM. STARS positions
                // are listed for a non-radar display, or when they belong to the selected area.
                // Positions with neither configuration are always listed.
                if (position.EramConfiguration is not null)
                {
                    if (session.PrimaryDisplayType == DisplayType.Eram)
                    {
                        Positions.Add(new PositionViewModel(position));
                    }
                }
                else if (position.StarsConfiguration is not null)
                {
                    if (session.PrimaryDisplayType.IsNonRadar() || SelectedStarsArea?.Id == position.StarsConfiguration.AreaId)
                    {
                        Positions.Add(new PositionViewModel(position));
                    }
                }
                else
                {
                    Positions.Add(new PositionViewModel(position));
                }
            }

            // A lone position is picked automatically. Otherwise the saved STARS position or the
            // profile's last used position is restored, and the first position is used if neither
            // is in the list.
            if (Positions.Count == 1)
            {
                SelectedPosition = Positions[0];
            }
            else
            {
                if (PrimaryDisplayIsStars)
                {
                    SelectedPosition = Positions.FirstOrDefault(p => p.Position.Id == ((StarsDisplaySettings) session.PrimaryDisplaySettings).PositionId);
                }
                else
                {
                    SelectedPosition = Positions.FirstOrDefault(p => p.Position.Id == session.Profile.LastUsedPositionId);
                }
            }

            if (SelectedPosition is null)
            {
                SelectedPosition = Positions[0];
            }

            Role = session.Profile.Role;
            NetworkRating = session.Profile.NetworkRating;

            var environment = Environments.Find(e => e.Name == session.Profile.LastUsedEnvironment);

            SelectedEnvironment = environment ?? Environments[0];

            HandleStarsAreaSelectedCommand = new RelayCommand(HandleStarsAreaSelected);

            // The command can run only while a position is selected. Clearing the selection in the
            // area handler therefore disables Connect until the user picks again.
            ConnectCommand = new AsyncCommand(
                Connect,
                () => SelectedPosition is not null
            );
        }

        private void HandleStarsAreaSelected()
        {
            // Clearing first means that an empty area, or an early return, leaves no selection.
            SelectedPosition = null;
            Positions.Clear();

            if (SelectedStarsArea is null)
            {
                return;
            }

            var session = mSessionManager.CurrentSession;

            if (session.Artcc.GetStarsFacility(session.PrimaryFacility) is null)
            {
                return;
            }

            // Unlike the constructor, this list keeps only positions whose STARS AreaId matches
            // the chosen area, using the same starred-then-name order.
            foreach (var position in session.PrimaryFacility.Positions
                .Where(p => p.StarsConfiguration?.AreaId == SelectedStarsArea.Id)
                .OrderBy(p => !p.Starred)
                .ThenBy(p => p.Name)
            )
            {
                Positions.Add(new PositionViewModel(position));
            }

            if (Positions.Count == 1)
            {
                SelectedPosition = Positions[0];
            }
            else
            {
                // The saved position is restored only when the chosen area is the one stored in
                // the display settings. Otherwise the selection stays empty unless the area has
                // exactly one position.
                if (((StarsDisplaySettings)session.PrimaryDisplaySettings).AreaId == SelectedStarsArea.Id)
                {
                    SelectedPosition = Positions.FirstOrDefault(p => p.Position.Id == ((StarsDisplaySettings)session.PrimaryDisplaySettings).PositionId);
                }
            }
        }

        private async Task Connect()
        {
            if (SelectedPosition is null) return;

            // An observer always connects in the Controller role, whatever role the dialog showed.
            if (NetworkRating == NetworkRating.Observer)
            {
                Role = PositionRole.Controller;
            }

            // A STARS primary display needs a position that has a STARS configuration, so the
            // dialog stays open and shows an error instead.
            if (
                mSessionManager.CurrentSession.PrimaryDisplayType == DisplayType.Stars
                && SelectedPosition.Position.StarsConfiguration is null
            )
            {
                mDialogService.ShowMessage("Error", "In order to connect using the selected position, your primary display cannot be a STARS display because the selected position is not configured for use with STARS.", isError: true);

                return;
            }

            // A non-radar primary display with a STARS-capable position needs some STARS display
            // tied to that position. If no display already uses it, an existing STARS display of
            // this facility is moved to it. The one tied to the last used position is preferred,
            // then the first one found; if there is none, an error is shown.
            if (
                mSessionManager.CurrentSession.PrimaryDisplayType.IsNonRadar()
                && SelectedPosition.Position.StarsConfiguration is not null
                && !mSessionManager.CurrentSession.Profile.DisplayWindowSettings.Exists(dws => dws.DisplaySettings.Exists(ds => ds is StarsDisplaySettings s && s.PositionId == SelectedPosition.Position.Id))
            )
            {
                if (
                    (mSessionManager.CurrentSession.Profile.DisplayWindowSettings.SelectMany(dws => dws.DisplaySettings)
                        .Where(ds => ds is StarsDisplaySettings s
                            && s.FacilityId == mSessionManager.CurrentSession.PrimaryFacility.Id
                            && s.PositionId == mSessionManager.CurrentSession.Profile.LastUsedPositionId
                        )
                        .FirstOrDefault() ??
                    mSessionManager.CurrentSession.Profile.DisplayWindowSettings.SelectMany(dws => dws.DisplaySettings)
                        .Where(ds => ds is StarsDisplaySettings s && s.FacilityId == mSessionManager.CurrentSession.PrimaryFacility.Id)
                        .FirstOrDefault()) is StarsDisplaySettings settings
                )
                {
                    mSessionManager.CurrentSession.ChangeSecondaryStarsDisplayPosition(settings.Id, SelectedPosition.Position);
                }
                else
                {
                    mDialogService.ShowMessage("Error", "In order to connect using the selected position, you must have a STARS display configured for that position.", isError: true);

                    return;
                }
            }

            // The view closes before the command is awaited, so the dialog is gone while the
            // connection is handled.
            CloseView?.Invoke();

            await this.mCommandBus.Handle(new Command(SelectedEnvironment, SelectedPosition.Position, Role, NetworkRating));
        }
    }
}
