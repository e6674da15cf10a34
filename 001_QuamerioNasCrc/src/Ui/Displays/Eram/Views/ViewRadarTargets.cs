/*
 * Each Render pass filters every target in the repository. It stores each shown target's screen
 * position under this display's event scope id and groups the geographic positions by symbol type,
 * so each type is drawn with a single RenderSymbol call in its style's foreground color. Mouse
 * picking reads those stored positions, so a target can be picked only on a display where the last
 * Render showed it. HandleMouseDown maps the pick precedence to a paired or unpaired and a primary
 * or beacon class, and takes the first target within 8 units of the click on both axes. An
 * Alt-left click publishes a wallop request, a Control-left click publishes a flight plan request,
 * and everything else goes to the input manager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Avalonia.Input;
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Profiles;
using Quamerio.Nas.Crc.Sessions;
using Quamerio.Nas.Crc.Ui.Displays.Eram.DataBlocks;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Input;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Settings;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Targets;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Styles;
using Quamerio.Nas.Crc.Utils;
using Quamerio.Nas.Messaging.Entities;
using IInputManager = Quamerio.Nas.Crc.Ui.Displays.Eram.Input.IInputManager;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views;

/// <summary>
/// Renders radar targets on the display.
/// </summary>
public class ViewRadarTargets : IView, IEramInputSink
{
    /// <summary>
    /// Half the side of a square hit box, not a circle: both axes are tested separately, so an
    /// offset of (8, 8) still counts as a hit.
    /// </summary>
    private const int TARGET_CLICK_SPOT_RADIUS = 8;
    
    private readonly Profile mProfile;
    private readonly EramDisplayContext mDisplayContext;
    private readonly IInputManager mInputManager;
    private readonly IRadarTargetRepository mRepository;
    private readonly IDataBlockRepository mDataBlockRepository;
    private readonly IStyleManager mStyles;
    
    public ViewRadarTargets(EramDisplayContext displayContext, IInputManager inputManager,
        IRadarTargetRepository repository, IDataBlockRepository dataBlockRepository,
        ISessionManager sessionManager, IStyleManager styleManager)
    {
        // The profile is captured once here; its SelectedBeaconCodes are read again on every
        // Render.
        mProfile = sessionManager.CurrentSession.Profile;
        mDisplayContext = displayContext;
        mInputManager = inputManager;
        mRepository = repository;
        mDataBlockRepository = dataBlockRepository;
        mStyles = styleManager;
    }

    private EramDisplaySettings DisplaySettings => mDisplayContext.Settings;
    /// <summary>
    /// Also used as the key into each target's ScreenLocations, so several displays keep separate
    /// positions for the same target.
    /// </summary>
    private int DisplayId => mDisplayContext.EventScope;
    private Render.Engine.DisplayEngine Engine => mDisplayContext.Engine;
    
    
    public void Render()
    {
        var symbolPositions = new Dictionary<EramTargetSymbolType, List<GeoPoint>>();
        foreach (var target in mRepository.GetAll())
        {
            if (ShouldDisplayRadarTarget(target))
            {
                // GetPickedTarget hit-tests against this cached position.
                target.ScreenLocations[DisplayId] = Engine.GeoPointToPoint(target.Location);

                if (!symbolPositions.TryGetValue(target.SymbolType, out var locations))
                {
                    locations = [];
                    symbolPositions.Add(target.SymbolType, locations);
                }
                
                locations.Add(target.Location);
            }
            else
            {
                // Removing the entry makes the target unpickable on this display until a later
                // Render shows it again.
                target.ScreenLocations.Remove(DisplayId);
            }
        }
        
        // One batched draw per symbol type, instead of one draw per target.
        foreach (var (symbolType, locations) in symbolPositions)
        {
            var style = GetTargetSymbolStyle(symbolType, mStyles);
            Engine.RenderSymbol((int) symbolType, locations, 
                DisplayPrecedenceManager.DisplayPrecedence.Targets.GetZIndex(DisplaySettings),
                global::Quamerio.Nas.Render.Engine.Renderable.Text.FontType.EramTargetSymbols, style.ForegroundColor, fontSize: 1);
        }
    }

    /// <summary>
    /// Gets the symbol style used for the given symbol type.
    /// </summary>
    public static Style GetTargetSymbolStyle(EramTargetSymbolType type, IStyleManager styles)
    {
        // Any type not listed, including unpaired primary, falls to the default arm and gets
        // UnpairedPrimaryTargetSymbols.
        return type switch
        {
            EramTargetSymbolType.ReducedSeparation => styles.ReducedSeparationBeaconTargetSymbol,
            EramTargetSymbolType.Vfr => styles.VfrBeaconTargetSymbol,
            EramTargetSymbolType.Mci => styles.MciBeaconTargetSymbol,
            EramTargetSymbolType.IdentingBeacon => styles.SpiBeaconTargetSymbol,
            EramTargetSymbolType.CorrelatedPrimary => styles.PairedPrimaryTargetSymbols,
            EramTargetSymbolType.CorrelatedBeacon => styles.PairedBeaconTargetSymbol,
            EramTargetSymbolType.UncorrelatedBeacon => styles
                .UnpairedMciAlertIneligibleBeaconTargetSymbol,
            _ => styles.UnpairedPrimaryTargetSymbols,
        };
    }
    
    private bool ShouldDisplayRadarTarget(EramTarget target)
    {
        // A target without a beacon code is never counted as selected.
        var isSelected = target.BeaconCode.HasValue && mProfile.SelectedBeaconCodes.Contains(target.BeaconCode.Value);
        // True when any data block for the aircraft has a conflict status other than NoConflict or
        // is an Fdb; such targets pass the filters whatever the filter flags are.
        var isUnassociated = mDataBlockRepository.GetByAircraftId(target.AircraftId).Any(
            d => d.ConflictStatus != EramConflictStatus.NoConflict || d is Fdb);
        
        // Example: with only SelectBeacon set, an unselected code and no data blocks, this yields
        // false.
        var showBasedOnFilters =
                (DisplaySettings.RadarFilters.HasFlag(RadarFilters.AllPrimary) && target.SymbolType.IsPrimary()) ||
                (DisplaySettings.RadarFilters.HasFlag(RadarFilters.SelectBeacon) && isSelected) ||
                isUnassociated;

        // This is an independent path: a target inside the altitude limits shows even when every
        // filter fails, and a target with no adjusted altitude never passes here.
        var showBasedOnAltitudeLimits = target.AdjustedAltitude.HasValue &&
                                        DisplaySettings.AltitudeLimitsTargets.Contains(
                                            target.AdjustedAltitude.Value);
        
        return showBasedOnFilters || showBasedOnAltitudeLimits;
    }

    public bool HandleMouseDown(CRCMouseEventArgs e, PickPrecedenceManager.PickPrecedence precedence, string? id)
    {
        // Right clicks are returned as not handled.
        if (e.Button == MouseButton.Right)
        {
            return false;
        }
        
        // Each target-symbol precedence selects one pairing and primary combination; a miss, or
        // any other precedence, returns false.
        switch (precedence)
        {
            case PickPrecedenceManager.PickPrecedence.PairedBeaconTargetSymbol:
            {
                var target = GetPickedTarget(isPaired: true, isPrimary: false, e);
                if (target == null)
                    return false;

                HandleTargetPicked(target, e);
                return true;
            }
            case PickPrecedenceManager.PickPrecedence.PairedPrimaryTargetSymbol:
            {
                var target = GetPickedTarget(isPaired: true, isPrimary: true, e);
                if (target == null)
                    return false;

                HandleTargetPicked(target, e);
                return true;
            }
            case PickPrecedenceManager.PickPrecedence.UnpairedPrimaryTargetSymbol:
            {
                var target = GetPickedTarget(isPaired: false, isPrimary: true, e);
                if (target == null)
                    return false;

                HandleTargetPicked(target, e);
                return true;
            }
            case PickPrecedenceManager.PickPrecedence.UnpairedBeaconTargetSymbol:
            {
                var target = GetPickedTarget(isPaired: false, isPrimary: false, e);
                if (target == null)
                    return false;

                HandleTargetPicked(target, e);
                return true;
            }
            default:
                return false;
        }
    }

    private EramTarget? GetPickedTarget(bool isPaired, bool isPrimary, CRCMouseEventArgs e)
    {
        // Only targets with a cached position for this display are kept, so the ScreenLocations
        // indexer in the next lambda finds its key.
        var candidates = mRepository.GetAll().Where(t =>
            t.SymbolType.IsPaired() == isPaired &&
            t.SymbolType.IsPrimary() == isPrimary && 
            t.ScreenLocations.ContainsKey(DisplayId));

        // When hit boxes overlap, the first match in repository order wins. Example: a click at
        // (100, 100) and a target at (106, 93) give dx 6 and dy 7, both at most 8, so the target
        // is picked.
        return candidates.FirstOrDefault(t =>
        {
            var onTargetX = Math.Abs(e.Location.X - t.ScreenLocations[DisplayId].X) <= TARGET_CLICK_SPOT_RADIUS;
            var onTargetY = Math.Abs(e.Location.Y - t.ScreenLocations[DisplayId].Y) <= TARGET_CLICK_SPOT_RADIUS;

            return onTargetX && onTargetY;
        });
    }

    private void HandleTargetPicked(EramTarget target, CRCMouseEventArgs e)
    {
        // Alt is tested with HasFlag and first, so Alt combined with Control still gives a wallop.
        // The Control test needs Control alone, so Control+Shift falls through to the input
        // manager.
        if (e.Button == MouseButton.Left && e.KeyModifiers.HasFlag(KeyModifiers.Alt))
        {
            EventBus.Publish(this, new WallopRequested(target.AircraftId));
            return;
        }
        
        if (e.Button == MouseButton.Left && e.KeyModifiers == KeyModifiers.Control)
        {
            EventBus.Publish(this, new FlightPlanRequested(target.AircraftId));
            return;
        }
        
        // The second argument tells the input manager whether the middle button made the pick.
        mInputManager.HandleTargetPicked(target, e.Button == MouseButton.Middle, e);
    }
}
