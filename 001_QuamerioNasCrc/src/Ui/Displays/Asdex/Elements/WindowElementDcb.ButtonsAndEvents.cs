/*
 * Builds the display control bar's buttons, keeps its preference sets and current menu in step
 * with events, and decides which buttons show at a given moment. Each factory hands the element's
 * shared display context and window to the new button. When the active command changes, the
 * handler first decides whether leaving the old command clears the active button, then picks the
 * menu for the new command. A single page counter, mPrefPage, is shared by the preference, stored
 * temp data and runway config menus. A four-step timeshare cycle, advanced by a timer that
 * Initialize starts, alternates status buttons while disconnected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Networking;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.Input.Commands;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.PrefSets;

namespace Quamerio.Nas.Crc.Ui.Displays.Asdex.Elements;

public partial class WindowElementDcb : WindowElement, IDisplayElement, IInputSink, ICursorChanger
{
    private DcbButton CreateDcbButton(DcbFunction function, List<string> lines)
    {
        return new(function, lines, mDisplayContext, mWindow);
    }

    private DcbErrorButton CreateDcbErrorButton(DcbFunction function, List<string> lines)
    {
        return new(function, lines, mDisplayContext, mWindow);
    }

    /// <summary>
    /// A vacant button is built without a function or text lines, so it only fills a slot.
    /// </summary>
    private DcbButton CreateDcbVacantButton()
    {
        return new(mDisplayContext, mWindow);
    }

    private DcbToggleButton CreateDcbToggleButton(DcbFunction function, List<string> lines)
    {
        return new(function, lines, mDisplayContext, mWindow);
    }

    private DcbToggleButton CreateDcbToggleButton(DcbFunction function, List<string> lines, string onLabel, string offLabel)
    {
        return new(function, lines, onLabel, offLabel, mDisplayContext, mWindow);
    }

    /// <summary>
    /// Config buttons get an empty line list and carry their text in OnLabel and OffLabel; OffLabel
    /// stays null unless given.
    /// </summary>
    private DcbConfigButton CreateDcbConfigButton(DcbFunction function, int id, string onLabel, string offLabel = null)
    {
        return new(function, [], mDisplayContext, mWindow) { Id = id, OnLabel = onLabel, OffLabel = offLabel };
    }

    private DcbMenuButton CreateDcbMenuButton(DcbFunction function, List<string> lines)
    {
        return new(function, lines, mDisplayContext, mWindow);
    }

    private DcbValueButton CreateDcbValueButton(DcbFunction function, List<string> lines, bool showValue = true)
    {
        return new(function, lines, showValue, mDisplayContext, mWindow);
    }

    /// <summary>
    /// Pref buttons get no lines and are told apart only by PrefNumber.
    /// </summary>
    private DcbPrefButton CreateDcbPrefButton(DcbFunction function, int prefNumber)
    {
        return new(function, [], mDisplayContext, mWindow) { PrefNumber = prefNumber };
    }

    /// <summary>
    /// Appends the loaded sets without clearing mPrefSets first, then starts the timeshare timer;
    /// the work is synchronous, so an already completed task is returned.
    /// </summary>
    public Task Initialize()
    {
        mPrefSets.AddRange(mPrefSetManager.LoadAll());
        mTimeshareTimer.Start();
        return Task.CompletedTask;
    }

    public void HandleEvent(AsdexPrefSetsUpdated e)
    {
        // Clearing first stops each update from stacking a second copy of every set onto the list.
        mPrefSets.Clear();
        mPrefSets.AddRange(mPrefSetManager.LoadAll());
    }

    public void HandleEvent(SelectedPrefSetChanged e)
    {
        // Only raises a flag; the cursor move itself is left to whatever code reads
        // mRepositionCursor.
        mRepositionCursor = true;
    }

    public void HandleEvent(AsdexCommandChanged e)
    {
        switch (e.OldCommand.Type)
        {
            // Leaving any of these commands, for whatever new command, drops the highlighted
            // active button.
            case AsdexCommandType.TerminateTrack:
            case AsdexCommandType.InitiateControl:
            case AsdexCommandType.SuspendTrack:
            case AsdexCommandType.Range:
            case AsdexCommandType.MapReposition:
            case AsdexCommandType.Rotate:
            case AsdexCommandType.HoldBarsBrightness:
            case AsdexCommandType.MovementAreasBrightness:
            case AsdexCommandType.BackgroundBrightness:
            case AsdexCommandType.TrackBrightness:
            case AsdexCommandType.DataBlocksBrightness:
            case AsdexCommandType.ListsBrightness:
            case AsdexCommandType.TempMapAreasBrightness:
            case AsdexCommandType.TempMapTextBrightness:
            case AsdexCommandType.DcbBrightness:
            case AsdexCommandType.DataBlockCharSize:
            case AsdexCommandType.DcbCharSize:
            case AsdexCommandType.CoastSuspendCharSize:
            case AsdexCommandType.TempDataCharSize:
            case AsdexCommandType.PreviewAreaCharSize:
            case AsdexCommandType.AlertReposition:
            case AsdexCommandType.TrackAlertInhibit:
            case AsdexCommandType.Volume:
            case AsdexCommandType.ToolsRange:
            case AsdexCommandType.ToolsMapReposition:
            case AsdexCommandType.ToolsRotate:
            case AsdexCommandType.ToolsNewWindow:
            case AsdexCommandType.DeleteWindow:
            case AsdexCommandType.ResizeWindow:
            case AsdexCommandType.WindowReposition:
            case AsdexCommandType.History:
            case AsdexCommandType.PreviewReposition:
            case AsdexCommandType.ToolsCoastReposition:
            case AsdexCommandType.CursorSpeed:
            case AsdexCommandType.VectorLength:
            case AsdexCommandType.TempDataClosedRunway:
            case AsdexCommandType.SaveTempDataPresetText:
            case AsdexCommandType.ConfirmDeleteTempDataPreset:
            case AsdexCommandType.DefineClosedArea:
            case AsdexCommandType.DefineRestrictedArea:
            case AsdexCommandType.DefineTempTextLocation:
            case AsdexCommandType.HideTempData:
            case AsdexCommandType.DeleteGlobalTempData:
            case AsdexCommandType.LeaderLength:
            case AsdexCommandType.DefineTraitArea:
            case AsdexCommandType.DefineTraitAreaDbCharSize:
            case AsdexCommandType.DefineTraitAreaDbBrightness:
            case AsdexCommandType.DefineTraitAreaLeaderLength:
            case AsdexCommandType.DefineTraitAreaLeaderDirection:
            case AsdexCommandType.DefineOffArea:
            case AsdexCommandType.ModifyTraitArea:
            case AsdexCommandType.ModifyTraitAreaDbCharSize:
            case AsdexCommandType.ModifyTraitAreaDbBrightness:
            case AsdexCommandType.ModifyTraitAreaLeaderLength:
            case AsdexCommandType.ModifyTraitAreaLeaderDirection:
            case AsdexCommandType.DeleteAllDbAreas:
            case AsdexCommandType.DeleteOneDbArea:
            case AsdexCommandType.SetOperatingInitials:
            case AsdexCommandType.ChangePin:
            case AsdexCommandType.SavePrefSet:
            case AsdexCommandType.ModifyPrefSet:
            case AsdexCommandType.DeletePrefSet:
                ActiveButton = null;
                break;
            // Leaving these two keeps the active button unless the new command is
            // StoredGlobalTempData; every other transition out of them leaves it set.
            case AsdexCommandType.SaveTempDataPreset:
            case AsdexCommandType.DeleteTempDataPreset:
                if (e.NewCommand.Type == AsdexCommandType.StoredGlobalTempData)
                {
                    ActiveButton = null;
                }
                break;
            // Likewise the active button is dropped only when DefineTempText gives way to
            // TempData.
            case AsdexCommandType.DefineTempText:
                if (e.NewCommand.Type == AsdexCommandType.TempData)
                {
                    ActiveButton = null;
                }
                break;
        }

        // The active-button clearing above still runs with the bar switched off; only the menu
        // choice is skipped, so the Off menu is never replaced here.
        if (mDisplayContext.DcbMenu == DcbMenu.Off) return;

        switch (e.NewCommand.Type)
        {
            case AsdexCommandType.None:
                mDisplayContext.DcbMenu = DcbMenu.Main;
                break;

            case AsdexCommandType.Prefs:
                // Menus that page through entries start again on page 1, because all of them read
                // the same mPrefPage counter.
                mPrefPage = 1;
                mDisplayContext.DcbMenu = DcbMenu.Pref;
                break;

            case AsdexCommandType.Brightness:
                mDisplayContext.DcbMenu = DcbMenu.Brightness;
                break;

            case AsdexCommandType.CharSize:
                mDisplayContext.DcbMenu = DcbMenu.CharSize;
                break;

            case AsdexCommandType.SafetyLogic:
                mDisplayContext.DcbMenu = DcbMenu.SafetyLogic;
                break;

            case AsdexCommandType.ClosedRunway:
            // Both closed runway commands open the same ClosedRunway menu.
            case AsdexCommandType.TempDataClosedRunway:
                mDisplayContext.DcbMenu = DcbMenu.ClosedRunway;
                break;

            case AsdexCommandType.RunwayConfig:
                mPrefPage = 1;
                mDisplayContext.DcbMenu = DcbMenu.RunwayConfig;
                break;

            case AsdexCommandType.TowerConfig:
            // ArrivalAlerts stays inside the TowerConfig menu rather than opening a menu of its
            // own.
            case AsdexCommandType.ArrivalAlerts:
                mDisplayContext.DcbMenu = DcbMenu.TowerConfig;
                break;

            // These commands keep whatever menu is showing; any command type not listed in this
            // switch does the same.
            case AsdexCommandType.SetRunwayConfig:
            case AsdexCommandType.TowerRunwayAssignments:
                break;

            case AsdexCommandType.Tools:
                mDisplayContext.DcbMenu = DcbMenu.Tools;
                break;

            case AsdexCommandType.TempData:
                mDisplayContext.DcbMenu = DcbMenu.TempData;
                break;

            case AsdexCommandType.StoredGlobalTempData:
                mPrefPage = 1;
                mDisplayContext.DcbMenu = DcbMenu.StoredGlobalTempData;
                break;

            case AsdexCommandType.DbArea:
                mDisplayContext.DcbMenu = DcbMenu.DbArea;
                break;

            case AsdexCommandType.DefineTraitAreaTraits:
                mDisplayContext.DcbMenu = DcbMenu.DefineTraitArea;
                break;

            case AsdexCommandType.ModifyTraitAreaTraits:
                mDisplayContext.DcbMenu = DcbMenu.ModifyTraitArea;
                break;

            case AsdexCommandType.DbEdit:
                mDisplayContext.DcbMenu = DcbMenu.DbEdit;
                break;
        }
    }

    private void TimeshareTimer_Tick(object sender, EventArgs e)
    {
        // The interval is reread on every tick, so a changed setting takes effect from the next
        // tick on.
        mTimeshareTimer.Interval = mGeneralSettings.CatArrTimeshareInterval;
        mTimeshareCycle++;
        // The cycle runs 0, 1, 2, 3 and then wraps back to 0.
        mTimeshareCycle %= 4;
    }

    private List<DcbButton> GetAllDcbButtons()
    {
        // Each mDcbButtons entry pairs a button with its menu; this returns the buttons of every
        // menu.
        return mDcbButtons.Select(b => b.Button).ToList();
    }

    private List<DcbButton> GetCurrentDcbButtons()
    {
        // Returns a new list of the buttons whose menu matches the one now showing in the display
        // context.
        return mDcbButtons.Where(b => b.Menu == mDisplayContext.DcbMenu).Select(b => b.Button).ToList();
    }

    /// <summary>
    /// A page button is hidden while its own page is showing, so with mPrefPage at 2 PrefsPage1
    /// shows and PrefsPage2 does not. In the stored temp data menu, page 1 shows Page2 and
    /// Pages3and4, page 2 shows Page1 and Pages3and4, page 3 shows Pages1and2 and Page4, and page 4
    /// shows Pages1and2 and Page3. Functions without a rule here are always visible.
    /// </summary>
    private bool ButtonIsVisible(DcbButton button)
    {
        // While connected, DcbOnOff always shows and the two Off buttons never do. While
        // disconnected, DcbOnOff shows on cycles 0 and 2, MlatOff on cycle 1 and AsrOff on cycle
        // 3, so exactly one of the three is visible on each tick.
        return button.Function switch
        {
            DcbFunction.DcbOnOff => mNetworkClient.IsConnected || mTimeshareCycle % 2 == 0,
            DcbFunction.MlatOff => !mNetworkClient.IsConnected && mTimeshareCycle == 1,
            DcbFunction.AsrOff => !mNetworkClient.IsConnected && mTimeshareCycle == 3,
            DcbFunction.PrefsPage1 => mPrefPage != 1,
            DcbFunction.PrefsPage2 => mPrefPage != 2,
            DcbFunction.StoredGlobalTempDataPage1 => mPrefPage == 2,
            DcbFunction.StoredGlobalTempDataPages1and2 => mPrefPage is 3 or 4,
            DcbFunction.StoredGlobalTempDataPage2 => mPrefPage == 1,
            DcbFunction.StoredGlobalTempDataPage3 => mPrefPage == 4,
            DcbFunction.StoredGlobalTempDataPages3and4 => mPrefPage is 1 or 2,
            DcbFunction.StoredGlobalTempDataPage4 => mPrefPage == 3,
            DcbFunction.RunwayConfigPresetsPage1 => mPrefPage != 1,
            DcbFunction.RunwayConfigPresetsPage2 => mPrefPage != 2,
            DcbFunction.RunwayConfigPresetsPage3 => mPrefPage != 3,
            _ => true,
        };
    }
}
