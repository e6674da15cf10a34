/*
 * Builds the starting state of a SaabSaid command from its command type. A switch on Type gives
 * each SaabSaidCommandType its own lines in mCommandLines, mixing CommandString labels and
 * CommandEntry items left to right within each line. The same case also sets the ProcessOn… flags,
 * the mouse capture mode, the cursor override and DcbUnlocked. For sub-commands it sets
 * PreviousCommand, which links each one to its parent menu in chains such as
 * DefineTraitAreaDbCharSize to DefineTraitAreaTraits to DbArea. A few types seed entry text from
 * the caller's entries array, so how many elements a caller must pass depends on the type. Any
 * type without its own case falls to the default, which leaves the command with no lines.
 */
using System;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Settings;

namespace Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Input.Commands;

public partial class SaabSaidCommand
{
    /// <summary>
    /// Each case, including the default, assigns mCommandLines exactly once. Flags a case leaves
    /// unassigned keep their initial values, so only the assignments shown separate one type from
    /// another. Only TagTarget, EditDatablockFields, ChangeLeaderDirection, SavePrefSet and
    /// SaveTempDataPresetText read entries with the null-forgiving operator. For those types a null
    /// array throws NullReferenceException and a too-short one throws IndexOutOfRangeException.
    /// DotCommand tolerates null, DefineTempTextLocation stores the array, and every other type
    /// ignores it.
    /// </summary>
    public SaabSaidCommand(SaabSaidCommandType commandType, StoredSetting? storedSetting = null, string[]? entries = null)
    {
        // Type is set before the switch because the switch reads Type rather than the parameter.
        // No case reassigns it, so Type always equals commandType afterwards.
        Type = commandType;
        // StoredSetting is kept exactly as passed, null included. No case in the switch reads or
        // changes it.
        StoredSetting = storedSetting;
        switch (Type)
        {
            case SaabSaidCommandType.TagTarget:
                mCommandLines =
                [
                    [new CommandString("ACID")],
                    [new CommandEntry(2, entries![0], 0, true, false, true, true)]
                ];
                // Sets only ProcessOnIconSlew. ChangeLeaderDirection has the same two-line layout
                // but also sets ProcessOnTempDataSlew and ProcessOnEnter.
                ProcessOnIconSlew = true;

                break;

            // EditDatablockFields requires at least seven entries, read in order into the A/C,
            // BCN, CAT, TYP, FIX, SP1 and SP2 fields; any elements past index 6 are ignored. The
            // entry numbers run 1 to 7 with their lines. Each third argument is 5, which is the
            // 4-character label length plus one.
            case SaabSaidCommandType.EditDatablockFields:
                // Only the A/C entry has a true fourth argument, and only the SP2 entry has a true
                // sixth argument. The other multi-entry forms below keep the same first/last
                // pattern, for example OP INITS and CONFIRM NEW PIN in ChangePin.
                mCommandLines =
                [
                    [new CommandString("A/C:"), new CommandEntry(1, entries![0], 5, true, true, false, false)],
                    [new CommandString("BCN:"), new CommandEntry(2, entries![1], 5, false, true, false, false)],
                    [new CommandString("CAT:"), new CommandEntry(3, entries![2], 5, false, true, false, false)],
                    [new CommandString("TYP:"), new CommandEntry(4, entries![3], 5, false, true, false, false)],
                    [new CommandString("FIX:"), new CommandEntry(5, entries![4], 5, false, true, false, false)],
                    [new CommandString("SP1:"), new CommandEntry(6, entries![5], 5, false, true, false, false)],
                    [new CommandString("SP2:"), new CommandEntry(7, entries![6], 5, false, true, true, false)]
                ];
                // Every Point capture in this constructor is paired with a hidden cursor override.
                // TransferSelectedData is set here and in the two scratchpad cases,
                // SaveTempDataPresetText and ConfirmDeleteTempDataPreset.
                MouseCapture = MouseCaptureType.Point;
                CursorType = CursorTypeOverride.Hidden;
                TransferSelectedData = true;
                ProcessOnEnter = true;

                break;

            // Uses the same line layout as TagTarget, with entries![0] as the starting text, so it
            // also needs at least one element. Its PreviousCommand is left unassigned, unlike
            // DefineTraitAreaLeaderDirection and ModifyTraitAreaLeaderDirection, which show the
            // same LDR DIR label under DB AREA.
            case SaabSaidCommandType.ChangeLeaderDirection:
                mCommandLines =
                [
                    [new CommandString("LDR DIR")],
                    [new CommandEntry(2, entries![0], 0, true, false, true, true)]
                ];
                ProcessOnIconSlew = true;
                ProcessOnTempDataSlew = true;
                ProcessOnEnter = true;
                break;

            // Unlike ChangeLeaderDirection, this case ignores entries, starts the entry empty and
            // sets no mouse capture. LeaderLength further down shows the same LDR LNG label but
            // adds Point capture and a hidden cursor, and builds its entry from six arguments
            // instead of seven.
            case SaabSaidCommandType.ChangeLeaderLengths:
                mCommandLines =
                [
                    [new CommandString("LDR LNG")],
                    [new CommandEntry(2, "", 0, true, false, true, true)]
                ];
                ProcessOnEnter = true;
                break;

            case SaabSaidCommandType.DotCommand:
                // DotCommand is the only case that accepts a null entries array, falling back to
                // empty text. A non-null but empty array still throws IndexOutOfRangeException on
                // entries[0].
                string dotCommandMessage = entries is not null ? entries[0] : "";
                mCommandLines =
                [
                    [new CommandString("."),
                        new CommandEntry(1, dotCommandMessage, (1), true, false, true, true)]
                ];
                ProcessOnIconSlew = true;
                ProcessOnEnter = true;
                break;

            case SaabSaidCommandType.RecallFlightPlan:
                mCommandLines =
                [
                    [new CommandString("FP"),
                        new CommandEntry(1, "", (3), true, true, true)]
                ];
                ProcessOnIconSlew = true;
                ProcessOnEnter = true;
                break;

            case SaabSaidCommandType.SetVoiceType:
                mCommandLines =
                [
                    [new CommandString("VT"),
                        new CommandEntry(1, "", (3), true, true, true)]
                ];
                ProcessOnIconSlew = true;
                ProcessOnEnter = true;
                break;

            // MULT is 4 characters long, so the third argument is 5. SetScratchpad1 and
            // SetScratchpad2 name MultiCommand as their PreviousCommand, while
            // MultiPreviewReposition and MultiCoastReposition set None instead.
            case SaabSaidCommandType.MultiCommand:
                mCommandLines =
                [
                    [new CommandString("MULT"), new CommandEntry(1, "", (5), true, true, true)]
                ];
                ProcessOnIconSlew = true;
                ProcessOnEnter = true;
                break;

            case SaabSaidCommandType.SetScratchpad1:
                mCommandLines =
                [
                    [new CommandString("MULT Y")],
                    [new CommandEntry(2, "", 0, true, false, true)]
                ];
                ProcessOnEnter = true;
                TransferSelectedData = true;
                PreviousCommand = SaabSaidCommandType.MultiCommand;
                break;

            // Built the same way as SetScratchpad1, with only the MULT H label differing.
            case SaabSaidCommandType.SetScratchpad2:
                mCommandLines =
                [
                    [new CommandString("MULT H")],
                    [new CommandEntry(2, "", 0, true, false, true)]
                ];
                ProcessOnEnter = true;
                TransferSelectedData = true;
                PreviousCommand = SaabSaidCommandType.MultiCommand;
                break;

            case SaabSaidCommandType.Range:
                mCommandLines =
                [
                    [new CommandString("RANGE")],
                    [new CommandEntry(2, "", 0, true, false, true)]
                ];
                MouseCapture = MouseCaptureType.Point;
                CursorType = CursorTypeOverride.Hidden;
                ProcessOnEnter = true;
                break;

            // Has no entry line and does not set ProcessOnEnter. Box capture appears only here and
            // in ToolsMapReposition.
            case SaabSaidCommandType.MapReposition:
                mCommandLines =
                [
                    [new CommandString("MAP RPOS")]
                ];
                MouseCapture = MouseCaptureType.Box;
                CursorType = CursorTypeOverride.Hidden;
                break;

            case SaabSaidCommandType.Rotate:
                mCommandLines =
                [
                    [new CommandString("ROTATE")],
                    [new CommandEntry(2, "", 0, true, false, true)]
                ];
                MouseCapture = MouseCaptureType.Point;
                CursorType = CursorTypeOverride.Hidden;
                ProcessOnEnter = true;
                break;

            // Menu pattern: one label line, DcbUnlocked and Dcb capture, with no entry.
            // Brightness, CharSize, Tools, TempData, DbArea and DbEdit repeat this pattern, and
            // all of them except DbEdit are named as PreviousCommand by later cases.
            case SaabSaidCommandType.Prefs:
                mCommandLines =
                [
                    [new CommandString("PREFS")]
                ];
                DcbUnlocked = true;
                MouseCapture = MouseCaptureType.Dcb;
                break;

            case SaabSaidCommandType.SetOperatingInitials:
                mCommandLines =
                [
                    [new CommandString("PREFS")],
                    [new CommandString("OP INITS")],
                    [new CommandEntry(3, "", 0, true, false, true)]
                ];
                PreviousCommand = SaabSaidCommandType.Prefs;
                MouseCapture = MouseCaptureType.Point;
                CursorType = CursorTypeOverride.Hidden;
                ProcessOnEnter = true;
                break;

            // Four entries, numbered 3 to 6, follow their line positions. Each third argument is
            // the label length plus one: "OP INITS:" has 9 characters and gets 10, "OLD PIN:" and
            // "NEW PIN:" have 8 and get 9, and "CONFIRM NEW PIN:" has 16 and gets 17. A ninth
            // argument is passed only on entries whose label contains PIN, here and in the
            // preference-set cases below.
            case SaabSaidCommandType.ChangePin:
                mCommandLines =
                [
                    [new CommandString("PREFS")],
                    [new CommandString("CHG PIN")],
                    [new CommandString("OP INITS:"), new CommandEntry(3, "", 10, true, true, false, false)],
                    [new CommandString("OLD PIN:"), new CommandEntry(4, "", 9, false, true, false, false, true)],
                    [new CommandString("NEW PIN:"), new CommandEntry(5, "", 9, false, true, false, false, true)],
                    [new CommandString("CONFIRM NEW PIN:"), new CommandEntry(6, "", 17, false, true, true, false, true)]
                ];
                PreviousCommand = SaabSaidCommandType.Prefs;
                MouseCapture = MouseCaptureType.Point;
                CursorType = CursorTypeOverride.Hidden;
                ProcessOnEnter = true;
                break;

            // Needs at least one entries element, which becomes the SET field's starting text.
            // "SET:" and "PIN:" are 4 characters and take 5, and "TITLE:" is 6 characters and
            // takes 7.
            case SaabSaidCommandType.SavePrefSet:
                mCommandLines =
                [
                    [new CommandString("PREFS")],
                    [new CommandString("SAVE AS")],
                    [new CommandString("SET:"), new CommandEntry(3, entries![0], 5, true, true, false, false)],
                    [new CommandString("TITLE:"), new CommandEntry(4, "", 7, false, true, false, false)],
                    [new CommandString("PIN:"), new CommandEntry(5, "", 5, false, true, true, false, true)]
                ];
                PreviousCommand = SaabSaidCommandType.Prefs;
                MouseCapture = MouseCaptureType.Point;
                CursorType = CursorTypeOverride.Hidden;
                ProcessOnEnter = true;
                break;

            // Uses the same three fields as SavePrefSet, but SET starts empty. It also uses
            // PrefSets capture instead of Point, sets DcbUnlocked and leaves the cursor override
            // unassigned.
            case SaabSaidCommandType.ModifyPrefSet:
                mCommandLines =
                [
                    [new CommandString("PREFS")],
                    [new CommandString("MODIFY")],
                    [new CommandString("SET:"), new CommandEntry(3, "", 5, true, true, false, false)],
                    [new CommandString("TITLE:"), new CommandEntry(4, "", 7, false, true, false, false)],
                    [new CommandString("PIN:"), new CommandEntry(5, "", 5, false, true, true, false, true)]
                ];
                PreviousCommand = SaabSaidCommandType.Prefs;
                MouseCapture = MouseCaptureType.PrefSets;
                DcbUnlocked = true;
                ProcessOnEnter = true;
                break;

            // Only the PREFS line comes before the fields, so the DELETE entry is number 2 and the
            // PIN entry is number 3. "DELETE:" has 7 characters and takes 8.
            case SaabSaidCommandType.DeletePrefSet:
                mCommandLines =
                [
                    [new CommandString("PREFS")],
                    [new CommandString("DELETE:"), new CommandEntry(2, "", 8, true, true, false, false)],
                    [new CommandString("PIN:"), new CommandEntry(3, "", 5, false, true, true, false, true)]
                ];
                PreviousCommand = SaabSaidCommandType.Prefs;
                MouseCapture = MouseCaptureType.PrefSets;
                DcbUnlocked = true;
                ProcessOnEnter = true;
                break;

            case SaabSaidCommandType.SetPrefSet:
                mCommandLines =
                [
                    [new CommandString("PREFS")],
                    [new CommandEntry(2, "", 0, true, false, true)]
                ];
                PreviousCommand = SaabSaidCommandType.Prefs;
                MouseCapture = MouseCaptureType.Point;
                CursorType = CursorTypeOverride.Hidden;
                ProcessOnEnter = true;
                break;

            // Parent of the BRITE sub-commands below; none of them has a case that returns to it
            // other than through PreviousCommand.
            case SaabSaidCommandType.Brightness:
                mCommandLines =
                [
                    [new CommandString("BRITE")]
                ];
                DcbUnlocked = true;
                MouseCapture = MouseCaptureType.Dcb;
                break;

            case SaabSaidCommandType.HoldBarsBrightness:
                mCommandLines =
                [
                    [new CommandString("BRITE")],
                    [new CommandString("HOLD BARS")],
                    [new CommandEntry(3, "", 0, true, false, true)]
                ];
                MouseCapture = MouseCaptureType.Point;
                CursorType = CursorTypeOverride.Hidden;
                PreviousCommand = SaabSaidCommandType.Brightness;
                ProcessOnEnter = true;
                break;

            // Differs from HoldBarsBrightness only in its MVMENT AREA label and in the order of
            // its assignments.
            case SaabSaidCommandType.MovementAreasBrightness:
                mCommandLines =
                [
                    [new CommandString("BRITE")],
                    [new CommandString("MVMENT AREA")],
                    [new CommandEntry(3, "", 0, true, false, true)]
                ];
                PreviousCommand = SaabSaidCommandType.Brightness;
                MouseCapture = MouseCaptureType.Point;
                ProcessOnEnter = true;
                CursorType = CursorTypeOverride.Hidden;
                break;

            case SaabSaidCommandType.BackgroundBrightness:
                mCommandLines =
                [
                    [new CommandString("BRITE")],
                    [new CommandString("BAKGND")],
                    [new CommandEntry(3, "", 0, true, false, true)]
                ];
                PreviousCommand = SaabSaidCommandType.Brightness;
                MouseCapture = MouseCaptureType.Point;
                ProcessOnEnter = true;
                CursorType = CursorTypeOverride.Hidden;
                break;

            case SaabSaidCommandType.TrackBrightness:
                mCommandLines =
                [
                    [new CommandString("BRITE")],
                    [new CommandString("TRACK")],
                    [new CommandEntry(3, "", 0, true, false, true)]
                ];
                PreviousCommand = SaabSaidCommandType.Brightness;
                MouseCapture = MouseCaptureType.Point;
                ProcessOnEnter = true;
                CursorType = CursorTypeOverride.Hidden;
                break;

            // The DATA BLOCKS label here is plural, while the CHAR SIZE and trait-area cases below
            // use DATA BLOCK.
            case SaabSaidCommandType.DataBlocksBrightness:
                mCommandLines =
                [
                    [new CommandString("BRITE")],
                    [new CommandString("DATA BLOCKS")],
                    [new CommandEntry(3, "", 0, true, false, true)]
                ];
                PreviousCommand = SaabSaidCommandType.Brightness;
                MouseCapture = MouseCaptureType.Point;
                ProcessOnEnter = true;
                CursorType = CursorTypeOverride.Hidden;
                break;

            case SaabSaidCommandType.ListsBrightness:
                mCommandLines =
                [
                    [new CommandString("BRITE")],
                    [new CommandString("LISTS")],
                    [new CommandEntry(3, "", 0, true, false, true)]
                ];
                PreviousCommand = SaabSaidCommandType.Brightness;
                MouseCapture = MouseCaptureType.Point;
                ProcessOnEnter = true;
                CursorType = CursorTypeOverride.Hidden;
                break;

            case SaabSaidCommandType.TempMapAreasBrightness:
                mCommandLines =
                [
                    [new CommandString("BRITE")],
                    [new CommandString("TEMP MAP AREAS")],
                    [new CommandEntry(3, "", 0, true, false, true)]
                ];
                PreviousCommand = SaabSaidCommandType.Brightness;
                MouseCapture = MouseCaptureType.Point;
                ProcessOnEnter = true;
                CursorType = CursorTypeOverride.Hidden;
                break;

            case SaabSaidCommandType.TempMapTextBrightness:
                mCommandLines =
                [
                    [new CommandString("BRITE")],
                    [new CommandString("TEMP MAP TEXT")],
                    [new CommandEntry(3, "", 0, true, false, true)]
                ];
                PreviousCommand = SaabSaidCommandType.Brightness;
                MouseCapture = MouseCaptureType.Point;
                ProcessOnEnter = true;
                CursorType = CursorTypeOverride.Hidden;
                break;
            // DCB appears as a second label under both BRITE and CHAR SIZE, so only the first line
            // tells DcbBrightness apart from DcbCharSize.
            case SaabSaidCommandType.DcbBrightness:
                mCommandLines =
                [
                    [new CommandString("BRITE")],
                    [new CommandString("DCB")],
                    [new CommandEntry(3, "", 0, true, false, true)]
                ];
                PreviousCommand = SaabSaidCommandType.Brightness;
                MouseCapture = MouseCaptureType.Point;
                ProcessOnEnter = true;
                CursorType = CursorTypeOverride.Hidden;
                break;

            // Parent of the CHAR SIZE sub-commands below, which follow the BRITE template with
            // CharSize as PreviousCommand.
            case SaabSaidCommandType.CharSize:
                mCommandLines =
                [
                    [new CommandString("CHAR SIZE")]
                ];
                DcbUnlocked = true;
                MouseCapture = MouseCaptureType.Dcb;
                break;

            case SaabSaidCommandType.DataBlockCharSize:
                mCommandLines =
                [
                    [new CommandString("CHAR SIZE")],
                    [new CommandString("DATA BLOCK")],
                    [new CommandEntry(3, "", 0, true, false, true)]
                ];
                PreviousCommand = SaabSaidCommandType.CharSize;
                MouseCapture = MouseCaptureType.Point;
                CursorType = CursorTypeOverride.Hidden;
                ProcessOnEnter = true;
                break;

            case SaabSaidCommandType.DcbCharSize:
                mCommandLines =
                [
                    [new CommandString("CHAR SIZE")],
                    [new CommandString("DCB")],
                    [new CommandEntry(3, "", 0, true, false, true)]
                ];
                CursorType = CursorTypeOverride.Hidden;
                PreviousCommand = SaabSaidCommandType.CharSize;
                MouseCapture = MouseCaptureType.Point;
                ProcessOnEnter = true;
                break;

            // The CS LIST label belongs to the CoastSuspendCharSize type.
            case SaabSaidCommandType.CoastSuspendCharSize:
                mCommandLines =
                [
                    [new CommandString("CHAR SIZE")],
                    [new CommandString("CS LIST")],
                    [new CommandEntry(3, "", 0, true, false, true)]
                ];
                PreviousCommand = SaabSaidCommandType.CharSize;
                MouseCapture = MouseCaptureType.Point;
                CursorType = CursorTypeOverride.Hidden;
                ProcessOnEnter = true;
                break;

            case SaabSaidCommandType.TempDataCharSize:
                mCommandLines =
                [
                    [new CommandString("CHAR SIZE")],
                    [new CommandString("TEMP DATA")],
                    [new CommandEntry(3, "", 0, true, false, true)]
                ];
                PreviousCommand = SaabSaidCommandType.CharSize;
                MouseCapture = MouseCaptureType.Point;
                CursorType = CursorTypeOverride.Hidden;
                ProcessOnEnter = true;
                break;

            case SaabSaidCommandType.PreviewAreaCharSize:
                mCommandLines =
                [
                    [new CommandString("CHAR SIZE")],
                    [new CommandString("PREVIEW")],
                    [new CommandEntry(3, "", 0, true, false, true)]
                ];
                PreviousCommand = SaabSaidCommandType.CharSize;
                MouseCapture = MouseCaptureType.Point;
                CursorType = CursorTypeOverride.Hidden;
                ProcessOnEnter = true;
                break;
            // The TOOLS sub-commands below name Tools as PreviousCommand. Those with no typed
            // value have no entry line and do not set ProcessOnEnter: map reposition, new, delete
            // and resize window, window reposition, and preview and coast reposition.
            case SaabSaidCommandType.Tools:
                mCommandLines =
                [
                    [new CommandString("TOOLS")]
                ];
                DcbUnlocked = true;
                MouseCapture = MouseCaptureType.Dcb;
                break;

            case SaabSaidCommandType.ToolsRange:
                mCommandLines =
                [
                    [new CommandString("TOOLS")],
                    [new CommandString("RANGE")],
                    [new CommandEntry(3, "", 0, true, false, true)]
                ];
                MouseCapture = MouseCaptureType.Point;
                CursorType = CursorTypeOverride.Hidden;
                PreviousCommand = SaabSaidCommandType.Tools;
                ProcessOnEnter = true;
                break;

            // Differs from ToolsRange only in its RANGE RING SCALE label.
            case SaabSaidCommandType.RangeRingScale:
                mCommandLines =
                [
                    [new CommandString("TOOLS")],
                    [new CommandString("RANGE RING SCALE")],
                    [new CommandEntry(3, "", 0, true, false, true)]
                ];
                MouseCapture = MouseCaptureType.Point;
                CursorType = CursorTypeOverride.Hidden;
                PreviousCommand = SaabSaidCommandType.Tools;
                ProcessOnEnter = true;
                break;

            // This is MapReposition reached through TOOLS. It has the same Box capture and hidden
            // cursor and adds Tools as its parent.
            case SaabSaidCommandType.ToolsMapReposition:
                mCommandLines =
                [
                    [new CommandString("TOOLS")],
                    [new CommandString("MAP RPOS")]
                ];
                PreviousCommand = SaabSaidCommandType.Tools;
                MouseCapture = MouseCaptureType.Box;
                CursorType = CursorTypeOverride.Hidden;
                break;

            case SaabSaidCommandType.ToolsRotate:
                mCommandLines =
                [
                    [new CommandString("TOOLS")],
                    [new CommandString("ROTATE")],
                    [new CommandEntry(3, "", 0, true, false, true)]
                ];
                PreviousCommand = SaabSaidCommandType.Tools;
                MouseCapture = MouseCaptureType.Point;
                CursorType = CursorTypeOverride.Hidden;
                ProcessOnEnter = true;
                break;

            // Sets PreviousCommand to None explicitly, whereas top-level commands such as Range
            // leave it unassigned. Screen capture is used only here and in ToolsNewWindow.
            case SaabSaidCommandType.NewWindow:
                mCommandLines =
                [
                    [new CommandString("NEW WINDOW")]
                ];
                MouseCapture = MouseCaptureType.Screen;
                PreviousCommand = SaabSaidCommandType.None;
                break;

            case SaabSaidCommandType.ToolsNewWindow:
                mCommandLines =
                [
                    [new CommandString("TOOLS")],
                    [new CommandString("NEW WINDOW")]
                ];
                MouseCapture = MouseCaptureType.Screen;
                PreviousCommand = SaabSaidCommandType.Tools;
                break;

            // The only case that sets ProcessOnWindowSlew, and it sets no mouse capture or cursor
            // override.
            case SaabSaidCommandType.DeleteWindow:
                mCommandLines =
                [
                    [new CommandString("TOOLS")],
                    [new CommandString("DELETE WINDOW")]
                ];
                ProcessOnWindowSlew = true;
                PreviousCommand = SaabSaidCommandType.Tools;
                break;

            // ResizeWindow capture is set with no cursor override. WindowReposition below pairs
            // WindowPosition capture with the Move cursor instead.
            case SaabSaidCommandType.ResizeWindow:
                mCommandLines =
                [
                    [new CommandString("TOOLS")],
                    [new CommandString("RESIZE WINDOW")]
                ];
                PreviousCommand = SaabSaidCommandType.Tools;
                MouseCapture = MouseCaptureType.ResizeWindow;
                break;

            case SaabSaidCommandType.WindowReposition:
                mCommandLines =
                [
                    [new CommandString("TOOLS")],
                    [new CommandString("WINDOW RPOS")]
                ];
                PreviousCommand = SaabSaidCommandType.Tools;
                MouseCapture = MouseCaptureType.WindowPosition;
                CursorType = CursorTypeOverride.Move;
                break;

            // Built on the same three-line template as the other TOOLS entry commands.
            case SaabSaidCommandType.History:
                mCommandLines =
                [
                    [new CommandString("TOOLS")],
                    [new CommandString("HISTORY")],
                    [new CommandEntry(3, "", 0, true, false, true)]
                ];
                MouseCapture = MouseCaptureType.Point;
                CursorType = CursorTypeOverride.Hidden;
                PreviousCommand = SaabSaidCommandType.Tools;
                ProcessOnEnter = true;
                break;

            // Five list-repositioning cases combine ListPosition capture, the Move cursor and
            // ProcessOnDisplaySlew: PreviewReposition, MultiPreviewReposition, CoastReposition,
            // ToolsCoastReposition and MultiCoastReposition. Only MultiCoastReposition also sets
            // ProcessOnEnter.
            case SaabSaidCommandType.PreviewReposition:
                mCommandLines =
                [
                    [new CommandString("TOOLS")],
                    [new CommandString("PREVIEW RPOS")]
                ];
                PreviousCommand = SaabSaidCommandType.Tools;
                ProcessOnDisplaySlew = true;
                CursorType = CursorTypeOverride.Move;
                MouseCapture = MouseCaptureType.ListPosition;
                break;

            // Uses the single label MULT P and sets PreviousCommand to None rather than
            // MultiCommand, unlike SetScratchpad1 and SetScratchpad2.
            case SaabSaidCommandType.MultiPreviewReposition:
                mCommandLines =
                [
                    [new CommandString("MULT P")]
                ];
                PreviousCommand = SaabSaidCommandType.None;
                CursorType = CursorTypeOverride.Move;
                MouseCapture = MouseCaptureType.ListPosition;
                ProcessOnDisplaySlew = true;
                break;

            // The top-level form, which leaves PreviousCommand unassigned. ToolsCoastReposition
            // below adds the TOOLS line and Tools as its parent.
            case SaabSaidCommandType.CoastReposition:
                mCommandLines =
                [
                    [new CommandString("COAST RPOS")]
                ];
                MouseCapture = MouseCaptureType.ListPosition;
                CursorType = CursorTypeOverride.Move;
                ProcessOnDisplaySlew = true;
                break;

            case SaabSaidCommandType.ToolsCoastReposition:
                mCommandLines =
                [
                    [new CommandString("TOOLS")],
                    [new CommandString("COAST RPOS")]
                ];
                PreviousCommand = SaabSaidCommandType.Tools;
                MouseCapture = MouseCaptureType.ListPosition;
                CursorType = CursorTypeOverride.Move;
                ProcessOnDisplaySlew = true;
                break;

            // Shares the list-repositioning flags with MultiPreviewReposition and adds
            // ProcessOnEnter.
            case SaabSaidCommandType.MultiCoastReposition:
                mCommandLines =
                [
                    [new CommandString("MULT C")]
                ];
                PreviousCommand = SaabSaidCommandType.None;
                MouseCapture = MouseCaptureType.ListPosition;
                CursorType = CursorTypeOverride.Move;
                ProcessOnDisplaySlew = true;
                ProcessOnEnter = true;
                break;

            // Built on the same three-line TOOLS template, with the CSR SPD label.
            case SaabSaidCommandType.CursorSpeed:
                mCommandLines =
                [
                    [new CommandString("TOOLS")],
                    [new CommandString("CSR SPD")],
                    [new CommandEntry(3, "", 0, true, false, true)]
                ];
                PreviousCommand = SaabSaidCommandType.Tools;
                MouseCapture = MouseCaptureType.Point;
                CursorType = CursorTypeOverride.Hidden;
                ProcessOnEnter = true;
                break;

            case SaabSaidCommandType.VectorLength:
                mCommandLines =
                [
                    [new CommandString("VECTOR LENGTH")],
                    [new CommandEntry(2, "", 0, true, false, true)]
                ];
                MouseCapture = MouseCaptureType.Point;
                CursorType = CursorTypeOverride.Hidden;
                ProcessOnEnter = true;
                break;

            // Parent of the TEMP DATA sub-commands below, except the stored-preset ones, which
            // name StoredGlobalTempData instead.
            case SaabSaidCommandType.TempData:
                mCommandLines =
                [
                    [new CommandString("TEMP DATA")]
                ];
                DcbUnlocked = true;
                MouseCapture = MouseCaptureType.Dcb;
                break;

            // Keeps the menu flags, Dcb capture and DcbUnlocked, but has TempData as its parent
            // and no entry.
            case SaabSaidCommandType.TempDataClosedRunway:
                mCommandLines =
                [
                    [new CommandString("TEMP DATA")],
                    [new CommandString("CLOSED RUNWAY")]
                ];
                PreviousCommand = SaabSaidCommandType.TempData;
                MouseCapture = MouseCaptureType.Dcb;
                DcbUnlocked = true;
                break;

            // An intermediate menu, named as parent by SaveTempDataPreset, SaveTempDataPresetText,
            // DeleteTempDataPreset and ConfirmDeleteTempDataPreset.
            case SaabSaidCommandType.StoredGlobalTempData:
                mCommandLines =
                [
                    [new CommandString("TEMP DATA")],
                    [new CommandString("STORED GLOBAL TEMP DATA")]
                ];
                MouseCapture = MouseCaptureType.Dcb;
                PreviousCommand = SaabSaidCommandType.TempData;
                DcbUnlocked = true;
                break;

            // Three label lines and ProcessOnTempDataSlew, with no entry, mouse capture or cursor
            // override. SaveTempDataPresetText below extends these three lines with SET and TITLE
            // fields.
            case SaabSaidCommandType.SaveTempDataPreset:
                mCommandLines =
                [
                    [new CommandString("TEMP DATA")],
                    [new CommandString("STORED GLOBAL TEMP DATA")],
                    [new CommandString("SAVE")]
                ];
                ProcessOnTempDataSlew = true;
                PreviousCommand = SaabSaidCommandType.StoredGlobalTempData;
                break;

            // Needs at least one entries element, which becomes the SET field's starting text. The
            // entries are numbered 4 and 5 to match the lines after the three labels. SET passes
            // five arguments and TITLE six, with the sixth true on TITLE as the last entry.
            case SaabSaidCommandType.SaveTempDataPresetText:
                mCommandLines =
                [
                    [new CommandString("TEMP DATA")],
                    [new CommandString("STORED GLOBAL TEMP DATA")],
                    [new CommandString("SAVE")],
                    [new CommandString("SET:"), new CommandEntry(4, entries![0], 5, true, true)],
                    [new CommandString("TITLE:"), new CommandEntry(5, "", 7, false, true, true)]
                ];
                ProcessOnTempDataSlew = true;
                TransferSelectedData = true;
                MouseCapture = MouseCaptureType.Point;
                CursorType = CursorTypeOverride.Hidden;
                PreviousCommand = SaabSaidCommandType.StoredGlobalTempData;
                ProcessOnEnter = true;
                break;

            case SaabSaidCommandType.DeleteTempDataPreset:
                mCommandLines =
                [
                    [new CommandString("TEMP DATA")],
                    [new CommandString("STORED GLOBAL TEMP DATA")],
                    [new CommandString("DELETE PRESET")],
                    [new CommandString("SET:"), new CommandEntry(4, "", 5, true, true, true)]
                ];
                MouseCapture = MouseCaptureType.TempDataPresets;
                DcbUnlocked = true;
                ProcessOnTempDataPresetSlew = true;
                PreviousCommand = SaabSaidCommandType.StoredGlobalTempData;
                ProcessOnEnter = true;
                break;

            // Six label lines come before the answer entry, so the entry is number 7. "(1 OR 2):"
            // has 9 characters and takes 10. PreviousCommand skips DeleteTempDataPreset and goes
            // straight to StoredGlobalTempData.
            case SaabSaidCommandType.ConfirmDeleteTempDataPreset:
                mCommandLines =
                [
                    [new CommandString("TEMP DATA")],
                    [new CommandString("STORED GLOBAL TEMP DATA")],
                    [new CommandString("DELETE PRESET")],
                    [new CommandString("DELETE?")],
                    [new CommandString("1 = NO")],
                    [new CommandString("2 = YES")],
                    [new CommandString("(1 OR 2):"), new CommandEntry(7, "", 10, true, true, true)]
                ];
                MouseCapture = MouseCaptureType.Point;
                CursorType = CursorTypeOverride.Hidden;
                TransferSelectedData = true;
                PreviousCommand = SaabSaidCommandType.StoredGlobalTempData;
                ProcessOnEnter = true;
                break;

            // DefineClosedArea, DefineRestrictedArea, DefineTraitArea and DefineOffArea all set
            // the Scope cursor. None of them sets a mouse capture, an entry or ProcessOnEnter.
            case SaabSaidCommandType.DefineClosedArea:
                mCommandLines =
                [
                    [new CommandString("TEMP DATA")],
                    [new CommandString("DEFINE CLOSED AREA")]
                ];
                PreviousCommand = SaabSaidCommandType.TempData;
                CursorType = CursorTypeOverride.Scope;
                break;

            case SaabSaidCommandType.DefineRestrictedArea:
                mCommandLines =
                [
                    [new CommandString("TEMP DATA")],
                    [new CommandString("DEFINE RESTRICTED AREA")]
                ];
                PreviousCommand = SaabSaidCommandType.TempData;
                CursorType = CursorTypeOverride.Scope;
                break;

            // Two ">:" lines hold entries numbered 3 and 4. ">:" is 2 characters, so each third
            // argument is 3. The first entry passes five arguments and the second passes six, with
            // the sixth true.
            case SaabSaidCommandType.DefineTempText:
                mCommandLines =
                [
                    [new CommandString("TEMP DATA")],
                    [new CommandString("DEFINE TEXT")],
                    [new CommandString(">:"), new CommandEntry(3, "", 3, true, true)],
                    [new CommandString(">:"), new CommandEntry(4, "", 3, false, true, true)]
                ];
                PreviousCommand = SaabSaidCommandType.TempData;
                MouseCapture = MouseCaptureType.Point;
                CursorType = CursorTypeOverride.Hidden;
                ProcessOnEnter = true;
                break;

            case SaabSaidCommandType.DefineTempTextLocation:
                // The only case that stores entries. The field holds the caller's array reference,
                // not a copy, so later changes the caller makes to its elements are visible
                // through mCachedEntries. A null argument is stored as null.
                mCachedEntries = entries;
                mCommandLines =
                [
                    [new CommandString("TEMP DATA")],
                    [new CommandString("DEFINE TEXT")]
                ];
                // Shows the same two labels as DefineTempText but has no entry, and it sets
                // ProcessOnDisplaySlew.
                ProcessOnDisplaySlew = true;
                PreviousCommand = SaabSaidCommandType.TempData;
                break;

            // HideTempData, and DeleteGlobalTempData below, set only their lines and TempData as
            // parent, with no flags.
            case SaabSaidCommandType.HideTempData:
                mCommandLines =
                [
                    [new CommandString("TEMP DATA")],
                    [new CommandString("HIDE DATA")]
                ];
                PreviousCommand = SaabSaidCommandType.TempData;
                break;

            case SaabSaidCommandType.DeleteGlobalTempData:
                mCommandLines =
                [
                    [new CommandString("TEMP DATA")],
                    [new CommandString("DELETE GLOBAL")]
                ];
                PreviousCommand = SaabSaidCommandType.TempData;
                break;

            // Top-level LDR LNG entry with Point capture and a hidden cursor. Compare
            // ChangeLeaderLengths above, which sets only ProcessOnEnter.
            case SaabSaidCommandType.LeaderLength:
                mCommandLines =
                [
                    [new CommandString("LDR LNG")],
                    [new CommandEntry(2, "", 0, true, false, true)]
                ];
                MouseCapture = MouseCaptureType.Point;
                CursorType = CursorTypeOverride.Hidden;
                ProcessOnEnter = true;
                break;

            // Parent of the trait-area and delete cases below, following the menu pattern.
            case SaabSaidCommandType.DbArea:
                mCommandLines =
                [
                    [new CommandString("DB AREA")]
                ];
                DcbUnlocked = true;
                MouseCapture = MouseCaptureType.Dcb;
                break;

            // Shows the same two lines as DefineTraitAreaTraits. This case sets the Scope cursor,
            // while the Traits case uses Dcb capture and DcbUnlocked.
            case SaabSaidCommandType.DefineTraitArea:
                mCommandLines =
                [
                    [new CommandString("DB AREA")],
                    [new CommandString("DEFINE TRAIT AREA")]
                ];
                PreviousCommand = SaabSaidCommandType.DbArea;
                CursorType = CursorTypeOverride.Scope;
                break;

            case SaabSaidCommandType.DefineTraitAreaTraits:
                mCommandLines =
                [
                    [new CommandString("DB AREA")],
                    [new CommandString("DEFINE TRAIT AREA")]
                ];
                PreviousCommand = SaabSaidCommandType.DbArea;
                MouseCapture = MouseCaptureType.Dcb;
                DcbUnlocked = true;
                break;

            case SaabSaidCommandType.DefineTraitAreaDbCharSize:
                mCommandLines =
                [
                    [new CommandString("DB AREA")],
                    [new CommandString("DEFINE TRAIT AREA")],
                    [new CommandString("CHAR SIZE")],
                    [new CommandString("DATA BLOCK")],
                    [new CommandEntry(5, "", 0, true, false, true)]
                ];
                PreviousCommand = SaabSaidCommandType.DefineTraitAreaTraits;
                MouseCapture = MouseCaptureType.Point;
                CursorType = CursorTypeOverride.Hidden;
                ProcessOnEnter = true;
                break;

            case SaabSaidCommandType.DefineTraitAreaDbBrightness:
                mCommandLines =
                [
                    [new CommandString("DB AREA")],
                    [new CommandString("DEFINE TRAIT AREA")],
                    [new CommandString("BRITE")],
                    [new CommandString("DATA BLOCK")],
                    [new CommandEntry(5, "", 0, true, false, true)]
                ];
                PreviousCommand = SaabSaidCommandType.DefineTraitAreaTraits;
                MouseCapture = MouseCaptureType.Point;
                CursorType = CursorTypeOverride.Hidden;
                ProcessOnEnter = true;
                break;

            case SaabSaidCommandType.DefineTraitAreaLeaderLength:
                mCommandLines =
                [
                    [new CommandString("DB AREA")],
                    [new CommandString("DEFINE TRAIT AREA")],
                    [new CommandString("LDR LNG")],
                    [new CommandEntry(4, "", 0, true, false, true)]
                ];
                PreviousCommand = SaabSaidCommandType.DefineTraitAreaTraits;
                MouseCapture = MouseCaptureType.Point;
                CursorType = CursorTypeOverride.Hidden;
                ProcessOnEnter = true;
                break;

            case SaabSaidCommandType.DefineTraitAreaLeaderDirection:
                mCommandLines =
                [
                    [new CommandString("DB AREA")],
                    [new CommandString("DEFINE TRAIT AREA")],
                    [new CommandString("LDR DIR")],
                    [new CommandEntry(4, "", 0, true, false, true)]
                ];
                PreviousCommand = SaabSaidCommandType.DefineTraitAreaTraits;
                MouseCapture = MouseCaptureType.Point;
                CursorType = CursorTypeOverride.Hidden;
                ProcessOnEnter = true;
                break;

            // Same flags as DefineTraitArea, with DEFINE OFF AREA as its second label.
            case SaabSaidCommandType.DefineOffArea:
                mCommandLines =
                [
                    [new CommandString("DB AREA")],
                    [new CommandString("DEFINE OFF AREA")]
                ];
                PreviousCommand = SaabSaidCommandType.DbArea;
                CursorType = CursorTypeOverride.Scope;
                break;

            // Besides its lines and parent, sets only DcbUnlocked, with no mouse capture.
            // ModifyTraitAreaTraits, which has the same lines, adds Dcb capture.
            case SaabSaidCommandType.ModifyTraitArea:
                mCommandLines =
                [
                    [new CommandString("DB AREA")],
                    [new CommandString("MODIFY TRAIT AREA")]
                ];
                PreviousCommand = SaabSaidCommandType.DbArea;
                DcbUnlocked = true;
                break;

            case SaabSaidCommandType.ModifyTraitAreaTraits:
                mCommandLines =
                [
                    [new CommandString("DB AREA")],
                    [new CommandString("MODIFY TRAIT AREA")]
                ];
                PreviousCommand = SaabSaidCommandType.DbArea;
                MouseCapture = MouseCaptureType.Dcb;
                DcbUnlocked = true;
                break;

            // The Modify sub-commands mirror the Define ones line for line, but name
            // ModifyTraitAreaTraits as their parent.
            case SaabSaidCommandType.ModifyTraitAreaDbCharSize:
                mCommandLines =
                [
                    [new CommandString("DB AREA")],
                    [new CommandString("MODIFY TRAIT AREA")],
                    [new CommandString("CHAR SIZE")],
                    [new CommandString("DATA BLOCK")],
                    [new CommandEntry(5, "", 0, true, false, true)]
                ];
                PreviousCommand = SaabSaidCommandType.ModifyTraitAreaTraits;
                MouseCapture = MouseCaptureType.Point;
                CursorType = CursorTypeOverride.Hidden;
                ProcessOnEnter = true;
                break;

            case SaabSaidCommandType.ModifyTraitAreaDbBrightness:
                mCommandLines =
                [
                    [new CommandString("DB AREA")],
                    [new CommandString("MODIFY TRAIT AREA")],
                    [new CommandString("BRITE")],
                    [new CommandString("DATA BLOCK")],
                    [new CommandEntry(5, "", 0, true, false, true)]
                ];
                PreviousCommand = SaabSaidCommandType.ModifyTraitAreaTraits;
                MouseCapture = MouseCaptureType.Point;
                CursorType = CursorTypeOverride.Hidden;
                ProcessOnEnter = true;
                break;

            case SaabSaidCommandType.ModifyTraitAreaLeaderLength:
                mCommandLines =
                [
                    [new CommandString("DB AREA")],
                    [new CommandString("MODIFY TRAIT AREA")],
                    [new CommandString("LDR LNG")],
                    [new CommandEntry(4, "", 0, true, false, true)]
                ];
                PreviousCommand = SaabSaidCommandType.ModifyTraitAreaTraits;
                MouseCapture = MouseCaptureType.Point;
                CursorType = CursorTypeOverride.Hidden;
                ProcessOnEnter = true;
                break;

            case SaabSaidCommandType.ModifyTraitAreaLeaderDirection:
                mCommandLines =
                [
                    [new CommandString("DB AREA")],
                    [new CommandString("MODIFY TRAIT AREA")],
                    [new CommandString("LDR DIR")],
                    [new CommandEntry(4, "", 0, true, false, true)]
                ];
                MouseCapture = MouseCaptureType.Point;
                CursorType = CursorTypeOverride.Hidden;
                PreviousCommand = SaabSaidCommandType.ModifyTraitAreaTraits;
                ProcessOnEnter = true;
                break;

            case SaabSaidCommandType.DeleteAllDbAreas:
                mCommandLines =
                [
                    [new CommandString("DB AREA")],
                    [new CommandString("DELETE ALL AREAS?")],
                    [new CommandString("1 = NO")],
                    [new CommandString("2 = YES")],
                    [new CommandString("(1 OR 2):"), new CommandEntry(5, "", 10, true, true, true)]
                ];
                PreviousCommand = SaabSaidCommandType.DbArea;
                MouseCapture = MouseCaptureType.Point;
                CursorType = CursorTypeOverride.Hidden;
                ProcessOnEnter = true;
                break;

            // Has only its lines and DbArea as parent, with no flags.
            case SaabSaidCommandType.DeleteOneDbArea:
                mCommandLines =
                [
                    [new CommandString("DB AREA")],
                    [new CommandString("DELETE ONE AREA")]
                ];
                PreviousCommand = SaabSaidCommandType.DbArea;
                break;

            // Follows the menu pattern like Prefs. No case in this constructor names DbEdit as
            // PreviousCommand.
            case SaabSaidCommandType.DbEdit:
                mCommandLines =
                [
                    [new CommandString("DB EDIT")]
                ];
                DcbUnlocked = true;
                MouseCapture = MouseCaptureType.Dcb;
                break;

            case SaabSaidCommandType.InitiateControl:
                mCommandLines =
                [
                    [new CommandString("INIT CNTL")],
                    [new CommandEntry(2, "", 0, true, false, true)]
                ];
                ProcessOnIconSlew = true;
                ProcessOnEnter = true;
                break;

            // The only case that sets ProcessOnCoastListSlew, alongside icon slew and Enter.
            case SaabSaidCommandType.TerminateTrack:
                mCommandLines =
                [
                    [new CommandString("TERM CNTL")],
                    [new CommandEntry(2, "", 0, true, false, true)]
                ];
                ProcessOnIconSlew = true;
                ProcessOnCoastListSlew = true;
                ProcessOnEnter = true;
                break;

            // A single label with no entry, and ProcessOnIconSlew as its only flag.
            case SaabSaidCommandType.SuspendTrack:
                mCommandLines =
                [
                    [new CommandString("TRK SUSP")]
                ];
                ProcessOnIconSlew = true;
                break;

            // Two label lines with no entry and no flags. The trailing space is part of each
            // label's text.
            case SaabSaidCommandType.CursorLocation:
                mCommandLines =
                [
                    [new CommandString("X: ")],
                    [new CommandString("Y: ")]
                ];
                break;

            // Handles None and any type without a case above, including values cast from integers
            // outside the enum. It leaves mCommandLines empty but still sets ProcessOnIconSlew,
            // ProcessOnTempDataSlew and DcbUnlocked.
            default:
                mCommandLines = [];
                ProcessOnIconSlew = true;
                ProcessOnTempDataSlew = true;
                DcbUnlocked = true;
                break;
        }
    }
}
