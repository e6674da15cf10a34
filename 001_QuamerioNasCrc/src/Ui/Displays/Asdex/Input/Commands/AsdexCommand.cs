/*
 * Builds the text and edit state of one Asdex command prompt: the constructor picks, from the
 * command type, a layout of rows made of fixed literals and editable fields, plus a set of
 * behaviour flags. The input handlers then send keys, wheel steps and values set from code to
 * whichever field is active. ToLineStrings renders the rows, and the caret position comes from the
 * active field's row value and column offset. After construction, at most one field is active in
 * every layout built here. Focus moves only through CycleActiveEntry and SetEntry, and both push
 * the newly focused field's caret to its end so the next keystroke replaces its text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Avalonia.Input;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.Settings;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.Targets;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.TempData;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.Windows;
using Quamerio.Nas.Messaging.Entities;

namespace Quamerio.Nas.Crc.Ui.Displays.Asdex.Input.Commands;

/// <summary>
/// One instance models one prompt. The layout and all flags are fixed in the constructor, while
/// PreviousCommand, the selections and the slew targets are writable state the caller fills in.
/// Type None has no case of its own, so it falls to the default branch, and its backspace and
/// delete are refused.
/// </summary>
public class AsdexCommand
{
    /// <summary>
    /// The outer list holds the rows in display order, and each inner list is concatenated left to
    /// right into one row. In every layout built here a field's row value equals its inner list's
    /// position plus one, so a field in the third inner list carries row 3.
    /// </summary>
    private readonly List<List<ICommandElement>> mCommandLines;

    /// <summary>
    /// Set only for DefineTempTextLocation, whose layout has no fields; it lets Entries return
    /// values passed in from outside. It is null for every other type, so Entries reads the live
    /// fields.
    /// </summary>
    private readonly string[] mCachedEntries;

    /// <summary>
    /// Common shape of a row piece. The defaults give a literal its behaviour: its display text
    /// equals its plain text, and backspace on it reports true.
    /// </summary>
    private interface ICommandElement
    {
        /// <summary>
        /// CommandString and CommandEntry both implement this member through their public ToString
        /// overrides, so calls through the interface reach the class text rather than the empty
        /// default.
        /// </summary>
        public string ToString() => "";
        /// <summary>
        /// CommandString uses this default, which calls ToString through the interface, so a
        /// literal renders the same in display and plain mode.
        /// </summary>
        public string ToDisplayString() => ToString();

        /// <summary>
        /// A literal has nothing to erase, so it always reports true; the command's HandleBackspace
        /// relies on this for layouts without fields.
        /// </summary>
        public bool HandleBackspace() => true;
    }

    /// <summary>
    /// Fixed prompt text, such as a menu name or a field label; it takes no input and keeps no
    /// state beyond its string.
    /// </summary>
    private class CommandString(string str) : ICommandElement
    {
        public override string ToString() => str;
    }

    /// <summary>
    /// One editable field: its text, a caret index inside that text, and where it sits on screen.
    /// The caret index runs from 0 to the text length, and the screen column is the offset plus
    /// that index.
    /// </summary>
    private class CommandEntry : ICommandElement
    {
        /// <summary>
        /// Screen column where the field's first typed character lands. In the layouts here it
        /// equals the label length plus one for the leading space; for example, "OP INITS:" is 9
        /// characters, giving 10.
        /// </summary>
        private readonly int mColumnOffset;
        /// <summary>
        /// Row on which the caret is drawn; GetCursorPosition returns it unchanged.
        /// </summary>
        private readonly int mLine;
        /// <summary>
        /// Adds one leading space to both plain and display text so the value stands apart from its
        /// label; Entries and FirstEntry trim it off again.
        /// </summary>
        private readonly bool mPrefaceWithSpace;
        /// <summary>
        /// False makes Enter move focus to the next field instead of completing. In the shown
        /// layouts only the last field of each multi-field prompt is left true.
        /// </summary>
        private readonly bool mIsFinalEntry;
        /// <summary>
        /// Masks the value with one asterisk per character in display text only; ToString still
        /// returns the real characters.
        /// </summary>
        private readonly bool mIsPassword;
        /// <summary>
        /// Current text of the field. It starts as the value passed in, which may be prefilled from
        /// the caller's entries array.
        /// </summary>
        private string mEntry;
        /// <summary>
        /// Insertion index into mEntry. Typing, backspace and the arrow keys keep it between 0 and
        /// the text length.
        /// </summary>
        private int mCursorPosition;

        /// <summary>
        /// While this is true, the next typed character wipes the field first, so prefilled or
        /// revisited text is replaced rather than extended. Construction (unless overridden) and
        /// SendCursorToEnd set it; typing and backspace clear it.
        /// </summary>
        private bool mIsReset;

        /// <summary>
        /// The defaults describe a single active, final field at column 0 with empty text. The
        /// caret starts after any prefilled text, so the entry "AB" puts it at 2.
        /// </summary>
        public CommandEntry(int line, string entry = "", int columnOffset = 0, bool isActive = true, bool prefaceWithSpace = false, bool isFinalEntry = true, bool overrideInitialReset = false, bool isPassword = false)
        {
            mColumnOffset = columnOffset;
            mLine = line;
            mPrefaceWithSpace = prefaceWithSpace;
            mIsFinalEntry = isFinalEntry;
            mIsPassword = isPassword;
            mEntry = entry;
            mCursorPosition = entry.Length;
            // overrideInitialReset flips the starting state. True keeps prefilled text, so typing
            // appends ("AB" plus 'C' gives "ABC"); false lets the first key replace it ("AB" plus
            // 'C' gives "C").
            mIsReset = !overrideInitialReset;
            IsActive = isActive;
        }

        /// <summary>
        /// Marks the field that receives input. The command reads the first active field in layout
        /// order, and its focus moves keep exactly one field active once any is.
        /// </summary>
        public bool IsActive { get; set; }

        /// <summary>
        /// Plain value used by Entries, FirstEntry and ToLineStrings(false), including the optional
        /// leading space.
        /// </summary>
        public override string ToString()
        {
            return mPrefaceWithSpace ? " " + mEntry : mEntry;
        }

        /// <summary>
        /// Screen form: the same as ToString, but a password is shown as asterisks, so "1234" with
        /// a preface appears as " ****".
        /// </summary>
        public string ToDisplayString()
        {
            string entry = mIsPassword ? new string('*', mEntry.Length) : mEntry;

            return mPrefaceWithSpace ? " " + entry : entry;
        }

        /// <summary>
        /// Returns (row, column) for the caret. For example, the OLD PIN field has offset 9; with
        /// "12" typed and the caret at the end, this gives (4, 11).
        /// </summary>
        public (int, int) GetCursorPosition()
        {
            return (mLine, mColumnOffset + mCursorPosition);
        }

        /// <summary>
        /// Used when a field gains focus: it puts the caret after the text and arms mIsReset.
        /// Typing straight away then replaces the field, while a backspace first edits the existing
        /// text instead.
        /// </summary>
        public void SendCursorToEnd()
        {
            mCursorPosition = mEntry.Length;
            mIsReset = true;
        }

        /// <summary>
        /// Inserts one character at the caret and advances the caret. For example, "AC" with the
        /// caret at 1 and 'B' typed gives "ABC" with the caret at 2.
        /// </summary>
        public void HandleTextEntry(char text)
        {
            // First key after a reset: drop the old text and start at 0, so the inserted character
            // becomes the whole value. Arrow keys do not clear the flag, so moving the caret first
            // still does not keep the old text.
            if (mIsReset)
            {
                mEntry = "";
                mCursorPosition = 0;
            }

            // Inserting at the caret rather than appending lets text typed after a Left arrow land
            // inside the string.
            mEntry = mEntry.Insert(mCursorPosition, text.ToString());

            mCursorPosition++;

            // Later keys in the same session extend the text instead of wiping it again.
            mIsReset = false;
        }

        /// <summary>
        /// Removes the character before the caret. The result tells the command whether backspace
        /// should pass beyond the field: true for an empty field, and false when the caret is at 0
        /// over existing text.
        /// </summary>
        public bool HandleBackspace()
        {
            // Nothing to erase, so report true and let the caller treat the keystroke as a step
            // out of the field.
            if (string.IsNullOrEmpty(mEntry))
            {
                return true;
            }

            // The caret is at the start of non-empty text, with nothing to its left, so the key is
            // absorbed and the text is kept.
            if (mCursorPosition == 0)
            {
                return false;
            }

            // Clearing the reset means a prefilled value edited by backspace is then extended by
            // typing: "ABC" becomes "AB", and 'X' then gives "ABX".
            mIsReset = false;

            mEntry = mEntry.Remove(mCursorPosition - 1, 1);

            mCursorPosition--;
            // True only for a field at row 0 and column 0. Every field built here has row 1 or
            // higher, so a successful removal reports false.
            return mLine == 0 && mColumnOffset == 0;
        }

        /// <summary>
        /// Forward delete. It leaves the caret and mIsReset alone and returns nothing, so the
        /// command has no result to act on.
        /// </summary>
        public void HandleDelete()
        {
            if (string.IsNullOrEmpty(mEntry))
                return;

            if (mCursorPosition >= mEntry.Length)
                return;

            // Removes the character at the cursor. With "ABC" and the cursor at 0, "BC" remains.
            // The cursor index does not change.
            mEntry = mEntry.Remove(mCursorPosition, 1);
        }

        /// <summary>
        /// Left and Right move the caret one step, clamped to 0 and the text length. Any other key
        /// is ignored here, because the command handles Up and Down itself.
        /// </summary>
        public void HandleArrow(Key key)
        {
            if (key == Key.Left)
            {
                mCursorPosition = Math.Max(mCursorPosition - 1, 0);
            }
            else if (key == Key.Right)
            {
                mCursorPosition = Math.Min(mCursorPosition + 1, mEntry.Length);
            }
        }

        /// <summary>
        /// Reports whether Enter on this field completes the sequence; false makes the command move
        /// focus forward.
        /// </summary>
        public bool HandleEnter()
        {
            return mIsFinalEntry;
        }

        /// <summary>
        /// Replaces the text outright and leaves the caret and the reset flag as they were. Callers
        /// that move focus afterwards rely on SendCursorToEnd to resync the newly focused field.
        /// </summary>
        public void SetEntry(string text)
        {
            mEntry = text;
        }
    }

    /// <summary>
    /// True for EditDatablockFields, SetScratchpad1, SetScratchpad2, SaveTempDataPresetText and
    /// ConfirmDeleteTempDataPreset; false for every other type.
    /// </summary>
    public bool TransferSelectedData { get; }

    /// <summary>
    /// Row of the caret, or 0 when no field is active.
    /// </summary>
    public int CursorLine => ActiveEntry?.GetCursorPosition().Item1 ?? 0;

    /// <summary>
    /// Screen column of the caret, which is the active field's offset plus its caret index, or 0
    /// when no field is active.
    /// </summary>
    public int CursorColumn => ActiveEntry?.GetCursorPosition().Item2 ?? 0;

    /// <summary>
    /// False for prompt-only layouts, which have no field to place a caret in.
    /// </summary>
    public bool ShowCursor => ActiveEntry != null;

    /// <summary>
    /// Set once in the constructor. Each flag below that the chosen branch does not assign keeps
    /// its default value.
    /// </summary>
    public AsdexCommandType Type { get; }
    public bool DcbUnlocked { get; }
    public MouseCaptureType MouseCapture { get; }

    public CursorTypeOverride CursorType { get; }

    /// <summary>
    /// Command the prompt steps back to. Sub-menus set their parent here; for example, every BRITE
    /// sub-prompt sets Brightness. Branches that don't assign it leave the default value, and
    /// callers may overwrite it.
    /// </summary>
    public AsdexCommandType PreviousCommand { get; set; }

    /// <summary>
    /// Icon picked for this command; the class only stores it.
    /// </summary>
    public ISelectableIcon SelectedIcon { get; set; }

    /// <summary>
    /// True where Enter should finish the command. It is separate from HandleEnter, which only
    /// reports whether the field sequence is done.
    /// </summary>
    public bool ProcessOnEnter { get; }

    public bool ProcessOnIconSlew { get; }

    /// <summary>
    /// Temp data object picked for this command; the class only stores it.
    /// </summary>
    public ITempDataObject SelectedTempData { get; set; }
    public string SelectedPrefSet { get; set; }

    /// <summary>
    /// Set by ChangeLeaderDirection, SaveTempDataPreset, SaveTempDataPresetText and the default
    /// branch.
    /// </summary>
    public bool ProcessOnTempDataSlew { get; }

    public AsdexTempDataPresetDto SelectedTempDataPreset { get; set; }
    /// <summary>
    /// Set only by DeleteTempDataPreset.
    /// </summary>
    public bool ProcessOnTempDataPresetSlew { get; }

    /// <summary>
    /// Position the user slewed to; the class only stores it.
    /// </summary>
    public DisplayLocation SlewedLocation { get; set; }

    public AsdexWindow SlewedWindow { get; set; }

    /// <summary>
    /// Passed through from the constructor unchanged; null when not supplied.
    /// </summary>
    public StoredSetting StoredSetting { get; }
    /// <summary>
    /// Set only by TerminateTrack.
    /// </summary>
    public bool ProcessOnCoastListSlew { get; }
    /// <summary>
    /// Set by AlertReposition, PreviewReposition, MultiPreviewReposition, CoastReposition,
    /// ToolsCoastReposition, MultiCoastReposition and DefineTempTextLocation.
    /// </summary>
    public bool ProcessOnDisplaySlew { get; }

    /// <summary>
    /// Set only by DeleteWindow.
    /// </summary>
    public bool ProcessOnWindowSlew { get; }

    /// <summary>
    /// Trimmed text of the first field in layout order, whether or not it is active. Trim removes
    /// the preface space, so " N123" yields "N123". First throws InvalidOperationException on any
    /// layout without fields.
    /// </summary>
    public string FirstEntry => mCommandLines.SelectMany(e => e).OfType<CommandEntry>().First().ToString().Trim();

    /// <summary>
    /// Field values in layout order, each trimmed, unless a cached array exists; in that case the
    /// cache is returned as given, untrimmed. It is recomputed on every read, so it reflects later
    /// edits.
    /// </summary>
    public IEnumerable<string> Entries => mCachedEntries ?? mCommandLines.SelectMany(e => e).OfType<CommandEntry>().Select(e => e.ToString().Trim());

    /// <summary>
    /// Recomputed on every access from the IsActive flags, so flipping a flag changes what the next
    /// access returns. CycleActiveEntry and SetEntry order their flag changes around this.
    /// </summary>
    private CommandEntry ActiveEntry => mCommandLines.SelectMany(e => e).OfType<CommandEntry>().FirstOrDefault(e => e.IsActive);

    /// <summary>
    /// Counts fields only, not literals, and ignores the cache: EditDatablockFields has seven,
    /// giving true, while Range has one, giving false.
    /// </summary>
    public bool HasMultipleEntries => mCommandLines.SelectMany(e => e).OfType<CommandEntry>().Count() > 1;

    /// <summary>
    /// Builds the layout and flags for the given type. TagTarget, EditDatablockFields,
    /// ChangeLeaderDirection, SavePrefSet and SaveTempDataPresetText index entries, so they need a
    /// non-null array long enough for it (seven items for EditDatablockFields), or indexing throws.
    /// DotCommand checks for null, and DefineTempTextLocation stores whatever arrives.
    /// </summary>
    public AsdexCommand(AsdexCommandType commandType, StoredSetting storedSetting = null, string[] entries = null)
    {
        Type = commandType;
        StoredSetting = storedSetting;
        switch (Type)
        {
            // Prefilled single field on the second row. The override keeps the passed text, so
            // typing extends it rather than replacing it.
            case AsdexCommandType.TagTarget:
                mCommandLines =
                [
                    [new CommandString("ACID")],
                    [new CommandEntry(2, entries[0], overrideInitialReset: true)]
                ];
                ProcessOnIconSlew = true;
                break;
            // Seven labelled fields at offset 5 (a four-character label plus a space), each
            // prefilled from entries in order. Only the A/C field starts active, and every field
            // but SP2 is non-final, so Enter walks down the rows and completes on SP2. Without the
            // override, the first key in each field replaces its prefilled value.
            case AsdexCommandType.EditDatablockFields:
                mCommandLines =
                [
                    [new CommandString("A/C:"), new CommandEntry(1, entries[0], 5, prefaceWithSpace: true, isFinalEntry: false)],
                    [new CommandString("BCN:"), new CommandEntry(2, entries[1], 5, isActive: false, prefaceWithSpace: true, isFinalEntry: false)],
                    [new CommandString("CAT:"), new CommandEntry(3, entries[2], 5, isActive: false, prefaceWithSpace: true, isFinalEntry: false)],
                    [new CommandString("TYP:"), new CommandEntry(4, entries[3], 5, isActive: false, prefaceWithSpace: true, isFinalEntry: false)],
                    [new CommandString("FIX:"), new CommandEntry(5, entries[4], 5, isActive: false, prefaceWithSpace: true, isFinalEntry: false)],
                    [new CommandString("SP1:"), new CommandEntry(6, entries[5], 5, isActive: false, prefaceWithSpace: true, isFinalEntry: false)],
                    [new CommandString("SP2:"), new CommandEntry(7, entries[6], 5, isActive: false, prefaceWithSpace: true)]
                ];
                MouseCapture = MouseCaptureType.Point;
                CursorType = CursorTypeOverride.Hidden;
                TransferSelectedData = true;
                ProcessOnEnter = true;
                break;
            // Same row shape as TagTarget, prefilled and appending, but it also processes on Enter
            // and on a temp data slew.
            case AsdexCommandType.ChangeLeaderDirection:
                mCommandLines =
                [
                    [new CommandString("LDR DIR")],
                    [new CommandEntry(2, entries[0], overrideInitialReset: true)]
                ];
                ProcessOnIconSlew = true;
                ProcessOnTempDataSlew = true;
                ProcessOnEnter = true;
                break;
            // The field starts empty, so the override has no visible effect at the start.
            case AsdexCommandType.ChangeLeaderLengths:
                mCommandLines =
                [
                    [new CommandString("LDR LNG")],
                    [new CommandEntry(2, overrideInitialReset: true)]
                ];
                ProcessOnEnter = true;
                break;
            case AsdexCommandType.DotCommand:
                // Falls back to an empty field when no entries are given; a prefilled value is
                // kept and extended because of the override.
                var dotCommand = entries != null ? entries[0] : "";
                mCommandLines =
                [
                    [new CommandString("."), new CommandEntry(1, dotCommand, 1, overrideInitialReset: true)]
                ];
                ProcessOnIconSlew = true;
                ProcessOnEnter = true;
                break;
            // The field shares its row with "FP": offset 3 is the label's two characters plus the
            // preface space.
            case AsdexCommandType.RecallFlightPlan:
                mCommandLines =
                [
                    [new CommandString("FP"), new CommandEntry(1, columnOffset: 3, prefaceWithSpace: true)]
                ];
                ProcessOnIconSlew = true;
                ProcessOnEnter = true;
                break;
            case AsdexCommandType.SetVoiceType:
                mCommandLines =
                [
                    [new CommandString("VT"), new CommandEntry(1, columnOffset: 3, prefaceWithSpace: true)]
                ];
                ProcessOnIconSlew = true;
                ProcessOnEnter = true;
                break;
            // Offset 5 is "MULT" plus one space.
            case AsdexCommandType.MultiCommand:
                mCommandLines =
                [
                    [new CommandString("MULT"), new CommandEntry(1, columnOffset: 5, prefaceWithSpace: true)]
                ];
                ProcessOnIconSlew = true;
                ProcessOnEnter = true;
                break;
            case AsdexCommandType.TowerRunwayAssignments:
                // An empty layout has no entries, so FirstEntry would throw here.
                mCommandLines = [];
                break;
            // Sub-prompt of MULT with a single empty field on the second row; it steps back to
            // MultiCommand and processes on Enter.
            case AsdexCommandType.SetScratchpad1:
                mCommandLines =
                [
                    [new CommandString("MULT Y")],
                    [new CommandEntry(2)]
                ];
                ProcessOnEnter = true;
                TransferSelectedData = true;
                PreviousCommand = AsdexCommandType.MultiCommand;
                break;
            case AsdexCommandType.SetScratchpad2:
                mCommandLines =
                [
                    [new CommandString("MULT H")],
                    [new CommandEntry(2)]
                ];
                ProcessOnEnter = true;
                TransferSelectedData = true;
                PreviousCommand = AsdexCommandType.MultiCommand;
                break;
            case AsdexCommandType.Range:
                mCommandLines =
                [
                    [new CommandString("RANGE")],
                    [new CommandEntry(2)]
                ];
                MouseCapture = MouseCaptureType.Point;
                CursorType = CursorTypeOverride.Hidden;
                ProcessOnEnter = true;
                break;
            // Prompt-only, with no field, so ShowCursor is false and HandleEnter reports
            // completion at once.
            case AsdexCommandType.MapReposition:
                mCommandLines =
                [
                    [new CommandString("MAP RPOS")]
                ];
                MouseCapture = MouseCaptureType.Box;
                CursorType = CursorTypeOverride.Hidden;
                break;
            case AsdexCommandType.Rotate:
                mCommandLines =
                [
                    [new CommandString("ROTATE")],
                    [new CommandEntry(2)]
                ];
                MouseCapture = MouseCaptureType.Point;
                CursorType = CursorTypeOverride.Hidden;
                ProcessOnEnter = true;
                break;
            // Menu prompts like this one unlock the DCB and set DCB mouse capture, with no field
            // to type into.
            case AsdexCommandType.Prefs:
                mCommandLines =
                [
                    [new CommandString("PREFS")]
                ];
                DcbUnlocked = true;
                MouseCapture = MouseCaptureType.Dcb;
                break;
            // Two literal rows (menu and item), then the field on row 3; PreviousCommand points
            // back to Prefs.
            case AsdexCommandType.SetOperatingInitials:
                mCommandLines =
                [
                    [new CommandString("PREFS")],
                    [new CommandString("OP INITS")],
                    [new CommandEntry(3)]
                ];
                PreviousCommand = AsdexCommandType.Prefs;
                MouseCapture = MouseCaptureType.Point;
                CursorType = CursorTypeOverride.Hidden;
                ProcessOnEnter = true;
                break;
            // Four fields, of which the three PIN fields mask their text on screen. The offsets
            // match each label plus a space; for example, "CONFIRM NEW PIN:" is 16 characters,
            // giving 17. Enter moves through OP INITS, OLD PIN and NEW PIN and completes on
            // CONFIRM NEW PIN.
            case AsdexCommandType.ChangePin:
                mCommandLines =
                [
                    [new CommandString("PREFS")],
                    [new CommandString("CHG PIN")],
                    [new CommandString("OP INITS:"), new CommandEntry(3, columnOffset: 10, prefaceWithSpace: true, isFinalEntry: false)],
                    [new CommandString("OLD PIN:"), new CommandEntry(4, columnOffset: 9, isActive: false, prefaceWithSpace: true, isFinalEntry: false, isPassword: true)],
                    [new CommandString("NEW PIN:"), new CommandEntry(5, columnOffset: 9, isActive: false, prefaceWithSpace: true, isFinalEntry: false, isPassword: true)],
                    [new CommandString("CONFIRM NEW PIN:"), new CommandEntry(6, columnOffset: 17, isActive: false, prefaceWithSpace: true, isPassword: true)]
                ];
                PreviousCommand = AsdexCommandType.Prefs;
                MouseCapture = MouseCaptureType.Point;
                CursorType = CursorTypeOverride.Hidden;
                ProcessOnEnter = true;
                break;
            // SET is prefilled from entries[0] and is replaced by the first key; TITLE and PIN
            // start empty and inactive.
            case AsdexCommandType.SavePrefSet:
                mCommandLines =
                [
                    [new CommandString("PREFS")],
                    [new CommandString("SAVE AS")],
                    [new CommandString("SET:"), new CommandEntry(3, entries[0], 5, prefaceWithSpace: true, isFinalEntry: false)],
                    [new CommandString("TITLE:"), new CommandEntry(4, columnOffset: 7, isActive: false, prefaceWithSpace: true, isFinalEntry: false)],
                    [new CommandString("PIN:"), new CommandEntry(5, columnOffset: 5, isActive: false, prefaceWithSpace: true, isPassword: true)]
                ];
                PreviousCommand = AsdexCommandType.Prefs;
                MouseCapture = MouseCaptureType.Point;
                CursorType = CursorTypeOverride.Hidden;
                ProcessOnEnter = true;
                break;

            // Same three fields as SAVE AS, but nothing is prefilled, and the DCB stays unlocked
            // with pref-set mouse capture.
            case AsdexCommandType.ModifyPrefSet:
                mCommandLines =
                [
                    [new CommandString("PREFS")],
                    [new CommandString("MODIFY")],
                    [new CommandString("SET:"), new CommandEntry(3, columnOffset: 5, prefaceWithSpace: true, isFinalEntry: false)],
                    [new CommandString("TITLE:"), new CommandEntry(4, columnOffset: 7, isActive: false, prefaceWithSpace: true, isFinalEntry: false)],
                    [new CommandString("PIN:"), new CommandEntry(5, columnOffset: 5, isActive: false, prefaceWithSpace: true, isPassword: true)]
                ];
                PreviousCommand = AsdexCommandType.Prefs;
                MouseCapture = MouseCaptureType.PrefSets;
                DcbUnlocked = true;
                ProcessOnEnter = true;
                break;
            // Two fields; DELETE's offset 8 is "DELETE:" plus a space.
            case AsdexCommandType.DeletePrefSet:
                mCommandLines =
                [
                    [new CommandString("PREFS")],
                    [new CommandString("DELETE:"), new CommandEntry(2, columnOffset: 8, prefaceWithSpace: true, isFinalEntry: false)],
                    [new CommandString("PIN:"), new CommandEntry(3, columnOffset: 5, isActive: false, prefaceWithSpace: true, isPassword: true)]
                ];
                PreviousCommand = AsdexCommandType.Prefs;
                MouseCapture = MouseCaptureType.PrefSets;
                DcbUnlocked = true;
                ProcessOnEnter = true;
                break;
            // Single empty field on row 2 under the PREFS literal.
            case AsdexCommandType.SetPrefSet:
                mCommandLines =
                [
                    [new CommandString("PREFS")],
                    [new CommandEntry(2)]
                ];
                PreviousCommand = AsdexCommandType.Prefs;
                MouseCapture = MouseCaptureType.Point;
                CursorType = CursorTypeOverride.Hidden;
                ProcessOnEnter = true;
                break;
            case AsdexCommandType.Brightness:
                mCommandLines =
                [
                    [new CommandString("BRITE")]
                ];
                DcbUnlocked = true;
                MouseCapture = MouseCaptureType.Dcb;
                break;
            // Each BRITE sub-prompt from here through DcbBrightness has the same shape: BRITE, a
            // category literal, one empty field on row 3, Point capture, a hidden cursor, Enter
            // processing, and Brightness as the step-back target.
            case AsdexCommandType.HoldBarsBrightness:
                mCommandLines =
                [
                    [new CommandString("BRITE")],
                    [new CommandString("HOLD BARS")],
                    [new CommandEntry(3)]
                ];
                MouseCapture = MouseCaptureType.Point;
                CursorType = CursorTypeOverride.Hidden;
                PreviousCommand = AsdexCommandType.Brightness;
                ProcessOnEnter = true;
                break;
            case AsdexCommandType.MovementAreasBrightness:
                mCommandLines =
                [
                    [new CommandString("BRITE")],
                    [new CommandString("MVMENT AREA")],
                    [new CommandEntry(3)]
                ];
                PreviousCommand = AsdexCommandType.Brightness;
                MouseCapture = MouseCaptureType.Point;
                ProcessOnEnter = true;
                CursorType = CursorTypeOverride.Hidden;
                break;
            case AsdexCommandType.BackgroundBrightness:
                mCommandLines =
                [
                    [new CommandString("BRITE")],
                    [new CommandString("BAKGND")],
                    [new CommandEntry(3)]
                ];
                PreviousCommand = AsdexCommandType.Brightness;
                MouseCapture = MouseCaptureType.Point;
                ProcessOnEnter = true;
                CursorType = CursorTypeOverride.Hidden;
                break;
            case AsdexCommandType.TrackBrightness:
                mCommandLines =
                [
                    [new CommandString("BRITE")],
                    [new CommandString("TRACK")],
                    [new CommandEntry(3)]
                ];
                PreviousCommand = AsdexCommandType.Brightness;
                MouseCapture = MouseCaptureType.Point;
                ProcessOnEnter = true;
                CursorType = CursorTypeOverride.Hidden;
                break;
            case AsdexCommandType.DataBlocksBrightness:
                mCommandLines =
                [
                    [new CommandString("BRITE")],
                    [new CommandString("DATA BLOCKS")],
                    [new CommandEntry(3)]
                ];
                PreviousCommand = AsdexCommandType.Brightness;
                MouseCapture = MouseCaptureType.Point;
                ProcessOnEnter = true;
                CursorType = CursorTypeOverride.Hidden;
                break;
            case AsdexCommandType.ListsBrightness:
                mCommandLines =
                [
                    [new CommandString("BRITE")],
                    [new CommandString("LISTS")],
                    [new CommandEntry(3)]
                ];
                PreviousCommand = AsdexCommandType.Brightness;
                MouseCapture = MouseCaptureType.Point;
                ProcessOnEnter = true;
                CursorType = CursorTypeOverride.Hidden;
                break;
            case AsdexCommandType.TempMapAreasBrightness:
                mCommandLines =
                [
                    [new CommandString("BRITE")],
                    [new CommandString("TEMP MAP AREAS")],
                    [new CommandEntry(3)]
                ];
                PreviousCommand = AsdexCommandType.Brightness;
                MouseCapture = MouseCaptureType.Point;
                ProcessOnEnter = true;
                CursorType = CursorTypeOverride.Hidden;
                break;
            case AsdexCommandType.TempMapTextBrightness:
                mCommandLines =
                [
                    [new CommandString("BRITE")],
                    [new CommandString("TEMP MAP TEXT")],
                    [new CommandEntry(3)]
                ];
                PreviousCommand = AsdexCommandType.Brightness;
                MouseCapture = MouseCaptureType.Point;
                ProcessOnEnter = true;
                CursorType = CursorTypeOverride.Hidden;
                break;
            case AsdexCommandType.DcbBrightness:
                mCommandLines =
                [
                    [new CommandString("BRITE")],
                    [new CommandString("DCB")],
                    [new CommandEntry(3)]
                ];
                PreviousCommand = AsdexCommandType.Brightness;
                MouseCapture = MouseCaptureType.Point;
                ProcessOnEnter = true;
                CursorType = CursorTypeOverride.Hidden;
                break;
            case AsdexCommandType.CharSize:
                mCommandLines =
                [
                    [new CommandString("CHAR SIZE")]
                ];
                DcbUnlocked = true;
                MouseCapture = MouseCaptureType.Dcb;
                break;
            // The CHAR SIZE sub-prompts through PreviewAreaCharSize follow the same pattern, with
            // CharSize as the step-back target.
            case AsdexCommandType.DataBlockCharSize:
                mCommandLines =
                [
                    [new CommandString("CHAR SIZE")],
                    [new CommandString("DATA BLOCK")],
                    [new CommandEntry(3)]
                ];
                PreviousCommand = AsdexCommandType.CharSize;
                MouseCapture = MouseCaptureType.Point;
                CursorType = CursorTypeOverride.Hidden;
                ProcessOnEnter = true;
                break;
            case AsdexCommandType.DcbCharSize:
                mCommandLines =
                [
                    [new CommandString("CHAR SIZE")],
                    [new CommandString("DCB")],
                    [new CommandEntry(3)]
                ];
                CursorType = CursorTypeOverride.Hidden;
                PreviousCommand = AsdexCommandType.CharSize;
                MouseCapture = MouseCaptureType.Point;
                ProcessOnEnter = true;
                break;
            case AsdexCommandType.CoastSuspendCharSize:
                mCommandLines =
                [
                    [new CommandString("CHAR SIZE")],
                    [new CommandString("CS LIST")],
                    [new CommandEntry(3)]
                ];
                PreviousCommand = AsdexCommandType.CharSize;
                MouseCapture = MouseCaptureType.Point;
                CursorType = CursorTypeOverride.Hidden;
                ProcessOnEnter = true;
                break;
            case AsdexCommandType.TempDataCharSize:
                mCommandLines =
                [
                    [new CommandString("CHAR SIZE")],
                    [new CommandString("TEMP DATA")],
                    [new CommandEntry(3)]
                ];
                PreviousCommand = AsdexCommandType.CharSize;
                MouseCapture = MouseCaptureType.Point;
                CursorType = CursorTypeOverride.Hidden;
                ProcessOnEnter = true;
                break;
            case AsdexCommandType.PreviewAreaCharSize:
                mCommandLines =
                [
                    [new CommandString("CHAR SIZE")],
                    [new CommandString("PREVIEW")],
                    [new CommandEntry(3)]
                ];
                PreviousCommand = AsdexCommandType.CharSize;
                MouseCapture = MouseCaptureType.Point;
                CursorType = CursorTypeOverride.Hidden;
                ProcessOnEnter = true;
                break;
            case AsdexCommandType.SafetyLogic:
                mCommandLines =
                [
                    [new CommandString("SAFETY LOGIC")]
                ];
                DcbUnlocked = true;
                MouseCapture = MouseCaptureType.Dcb;
                break;
            case AsdexCommandType.ClosedRunway:
                mCommandLines =
                [
                    [new CommandString("SAFETY LOGIC")],
                    [new CommandString("CLOSED RUNWAY")]
                ];
                PreviousCommand = AsdexCommandType.SafetyLogic;
                MouseCapture = MouseCaptureType.Dcb;
                DcbUnlocked = true;
                break;
            case AsdexCommandType.RunwayConfig:
                mCommandLines =
                [
                    [new CommandString("SAFETY LOGIC")],
                    [new CommandString("RWY CONFIG")]
                ];
                PreviousCommand = AsdexCommandType.SafetyLogic;
                MouseCapture = MouseCaptureType.Dcb;
                DcbUnlocked = true;
                break;
            // Unlike its siblings under SAFETY LOGIC, this one sets no mouse capture or cursor
            // override, so both keep their default values, and it steps back to RunwayConfig
            // rather than SafetyLogic.
            case AsdexCommandType.SetRunwayConfig:
                mCommandLines =
                [
                    [new CommandString("SAFETY LOGIC")],
                    [new CommandString("RWY CONFIG")],
                    [new CommandEntry(3)]
                ];
                PreviousCommand = AsdexCommandType.RunwayConfig;
                ProcessOnEnter = true;

                break;
            case AsdexCommandType.ArrivalAlerts:
                mCommandLines =
                [
                    [new CommandString("SAFETY LOGIC")],
                    [new CommandString("ARR ALERTS")]
                ];
                PreviousCommand = AsdexCommandType.SafetyLogic;
                MouseCapture = MouseCaptureType.Dcb;
                DcbUnlocked = true;
                break;
            case AsdexCommandType.TowerConfig:
                mCommandLines =
                [
                    [new CommandString("SAFETY LOGIC")],
                    [new CommandString("TOWER CONFIG")]
                ];
                PreviousCommand = AsdexCommandType.SafetyLogic;
                MouseCapture = MouseCaptureType.Dcb;
                DcbUnlocked = true;
                break;
            // No field; it processes on a display slew with list-position capture and a move
            // cursor.
            case AsdexCommandType.AlertReposition:
                mCommandLines =
                [
                    [new CommandString("SAFETY LOGIC")],
                    [new CommandString("ALERT RPOS")]
                ];
                PreviousCommand = AsdexCommandType.SafetyLogic;
                ProcessOnDisplaySlew = true;
                MouseCapture = MouseCaptureType.ListPosition;
                CursorType = CursorTypeOverride.Move;
                break;
            // No field and no mouse capture; it processes on an icon slew.
            case AsdexCommandType.TrackAlertInhibit:
                mCommandLines =
                [
                    [new CommandString("SAFETY LOGIC")],
                    [new CommandString("TRACK ALERT INHIB")]
                ];
                PreviousCommand = AsdexCommandType.SafetyLogic;
                ProcessOnIconSlew = true;
                break;
            case AsdexCommandType.Volume:
                mCommandLines =
                [
                    [new CommandString("SAFETY LOGIC")],
                    [new CommandString("VOLUME")],
                    [new CommandEntry(3)]
                ];
                MouseCapture = MouseCaptureType.Point;
                CursorType = CursorTypeOverride.Hidden;
                PreviousCommand = AsdexCommandType.SafetyLogic;
                ProcessOnEnter = true;
                break;
            case AsdexCommandType.VolumeTest:
                mCommandLines =
                [
                    [new CommandString("SAFETY LOGIC")],
                    [new CommandString("VOLUME TEST")]
                ];
                MouseCapture = MouseCaptureType.Dcb;
                PreviousCommand = AsdexCommandType.SafetyLogic;
                DcbUnlocked = true;
                break;
            // Steps back to MultiCommand and sets no mouse capture, unlike Volume under SAFETY
            // LOGIC.
            case AsdexCommandType.MultiVolume:
                mCommandLines = [
                    [new CommandString("MULT V")],
                    [new CommandEntry(2)]
                ];
                PreviousCommand = AsdexCommandType.MultiCommand;
                ProcessOnEnter = true;
                break;
            case AsdexCommandType.Tools:
                mCommandLines =
                [
                    [new CommandString("TOOLS")]
                ];
                DcbUnlocked = true;
                MouseCapture = MouseCaptureType.Dcb;
                break;
            case AsdexCommandType.ToolsRange:
                mCommandLines =
                [
                    [new CommandString("TOOLS")],
                    [new CommandString("RANGE")],
                    [new CommandEntry(3)]
                ];
                MouseCapture = MouseCaptureType.Point;
                CursorType = CursorTypeOverride.Hidden;
                PreviousCommand = AsdexCommandType.Tools;
                ProcessOnEnter = true;
                break;
            case AsdexCommandType.ToolsMapReposition:
                mCommandLines =
                [
                    [new CommandString("TOOLS")],
                    [new CommandString("MAP RPOS")]
                ];
                PreviousCommand = AsdexCommandType.Tools;
                MouseCapture = MouseCaptureType.Box;
                CursorType = CursorTypeOverride.Hidden;
                break;
            case AsdexCommandType.ToolsRotate:
                mCommandLines =
                [
                    [new CommandString("TOOLS")],
                    [new CommandString("ROTATE")],
                    [new CommandEntry(3)]
                ];
                PreviousCommand = AsdexCommandType.Tools;
                MouseCapture = MouseCaptureType.Point;
                CursorType = CursorTypeOverride.Hidden;
                ProcessOnEnter = true;
                break;
            // Top-level form of NEW WINDOW. It sets PreviousCommand to None explicitly, while
            // ToolsNewWindow below steps back to Tools.
            case AsdexCommandType.NewWindow:
                mCommandLines =
                [
                    [new CommandString("NEW WINDOW")]
                ];
                MouseCapture = MouseCaptureType.Screen;
                PreviousCommand = AsdexCommandType.None;
                break;
            case AsdexCommandType.ToolsNewWindow:
                mCommandLines =
                [
                    [new CommandString("TOOLS")],
                    [new CommandString("NEW WINDOW")]
                ];
                MouseCapture = MouseCaptureType.Screen;
                PreviousCommand = AsdexCommandType.Tools;
                break;
            // Processes on a window slew; it has no field and sets no mouse capture.
            case AsdexCommandType.DeleteWindow:
                mCommandLines =
                [
                    [new CommandString("TOOLS")],
                    [new CommandString("DELETE WINDOW")]
                ];
                ProcessOnWindowSlew = true;
                PreviousCommand = AsdexCommandType.Tools;
                break;

            case AsdexCommandType.ResizeWindow:
                mCommandLines =
                [
                    [new CommandString("TOOLS")],
                    [new CommandString("RESIZE WINDOW")]
                ];
                PreviousCommand = AsdexCommandType.Tools;
                MouseCapture = MouseCaptureType.ResizeWindow;
                break;
            case AsdexCommandType.WindowReposition:
                mCommandLines =
                [
                    [new CommandString("TOOLS")],
                    [new CommandString("WINDOW RPOS")]
                ];
                MouseCapture = MouseCaptureType.WindowPosition;
                PreviousCommand = AsdexCommandType.Tools;
                CursorType = CursorTypeOverride.Move;
                break;
            // Same single-field shape as the other TOOLS value prompts, with the field on row 3.
            case AsdexCommandType.History:
                mCommandLines =
                [
                    [new CommandString("TOOLS")],
                    [new CommandString("HISTORY")],
                    [new CommandEntry(3)]
                ];
                MouseCapture = MouseCaptureType.Point;
                CursorType = CursorTypeOverride.Hidden;
                PreviousCommand = AsdexCommandType.Tools;
                ProcessOnEnter = true;
                break;
            case AsdexCommandType.PreviewReposition:
                mCommandLines =
                [
                    [new CommandString("TOOLS")],
                    [new CommandString("PREVIEW RPOS")]
                ];
                PreviousCommand = AsdexCommandType.Tools;
                ProcessOnDisplaySlew = true;
                CursorType = CursorTypeOverride.Move;
                MouseCapture = MouseCaptureType.ListPosition;
                break;
            // Literal only; it processes on a display slew and sets PreviousCommand to None
            // explicitly.
            case AsdexCommandType.MultiPreviewReposition:
                mCommandLines =
                [
                    [new CommandString("MULT P")]
                ];
                PreviousCommand = AsdexCommandType.None;
                CursorType = CursorTypeOverride.Move;
                MouseCapture = MouseCaptureType.ListPosition;
                ProcessOnDisplaySlew = true;
                break;
            case AsdexCommandType.CoastReposition:
                mCommandLines =
                [
                    [new CommandString("COAST RPOS")]
                ];
                MouseCapture = MouseCaptureType.ListPosition;
                CursorType = CursorTypeOverride.Move;
                ProcessOnDisplaySlew = true;
                break;
            case AsdexCommandType.ToolsCoastReposition:
                mCommandLines =
                [
                    [new CommandString("TOOLS")],
                    [new CommandString("COAST RPOS")]
                ];
                PreviousCommand = AsdexCommandType.Tools;
                MouseCapture = MouseCaptureType.ListPosition;
                CursorType = CursorTypeOverride.Move;
                ProcessOnDisplaySlew = true;
                break;
            // ProcessOnEnter is set although there is no field, so HandleEnter reports completion
            // at once.
            case AsdexCommandType.MultiCoastReposition:
                mCommandLines =
                [
                    [new CommandString("MULT C")]
                ];
                PreviousCommand = AsdexCommandType.None;
                MouseCapture = MouseCaptureType.ListPosition;
                CursorType = CursorTypeOverride.Move;
                ProcessOnDisplaySlew = true;
                ProcessOnEnter = true;
                break;
            case AsdexCommandType.CursorSpeed:
                mCommandLines =
                [
                    [new CommandString("TOOLS")],
                    [new CommandString("CSR SPD")],
                    [new CommandEntry(3)]
                ];
                PreviousCommand = AsdexCommandType.Tools;
                MouseCapture = MouseCaptureType.Point;
                CursorType = CursorTypeOverride.Hidden;
                ProcessOnEnter = true;
                break;
            // Top-level single-field prompt that sets no step-back target.
            case AsdexCommandType.VectorLength:
                mCommandLines =
                [
                    [new CommandString("VECTOR LENGTH")],
                    [new CommandEntry(2)]
                ];
                MouseCapture = MouseCaptureType.Point;
                CursorType = CursorTypeOverride.Hidden;
                ProcessOnEnter = true;
                break;
            case AsdexCommandType.TempData:
                mCommandLines =
                [
                    [new CommandString("TEMP DATA")]
                ];
                DcbUnlocked = true;
                MouseCapture = MouseCaptureType.Dcb;
                break;
            case AsdexCommandType.TempDataClosedRunway:
                mCommandLines =
                [
                    [new CommandString("TEMP DATA")],
                    [new CommandString("CLOSED RUNWAY")]
                ];
                PreviousCommand = AsdexCommandType.TempData;
                MouseCapture = MouseCaptureType.Dcb;
                DcbUnlocked = true;
                break;
            case AsdexCommandType.StoredGlobalTempData:
                mCommandLines =
                [
                    [new CommandString("TEMP DATA")],
                    [new CommandString("STORED GLOBAL TEMP DATA")]
                ];
                MouseCapture = MouseCaptureType.Dcb;
                PreviousCommand = AsdexCommandType.TempData;
                DcbUnlocked = true;
                break;
            // Prompt-only step that processes on a temp data slew.
            case AsdexCommandType.SaveTempDataPreset:
                mCommandLines =
                [
                    [new CommandString("TEMP DATA")],
                    [new CommandString("STORED GLOBAL TEMP DATA")],
                    [new CommandString("SAVE")]
                ];
                ProcessOnTempDataSlew = true;
                PreviousCommand = AsdexCommandType.StoredGlobalTempData;
                break;
            // Adds SET (prefilled from entries[0] and replaced on the first key) and TITLE on rows
            // 4 and 5, and sets TransferSelectedData.
            case AsdexCommandType.SaveTempDataPresetText:
                mCommandLines =
                [
                    [new CommandString("TEMP DATA")],
                    [new CommandString("STORED GLOBAL TEMP DATA")],
                    [new CommandString("SAVE")],
                    [new CommandString("SET:"), new CommandEntry(4, entries[0], 5, prefaceWithSpace: true, isFinalEntry: false)],
                    [new CommandString("TITLE:"), new CommandEntry(5, columnOffset: 7, isActive: false, prefaceWithSpace: true)]
                ];
                ProcessOnTempDataSlew = true;
                TransferSelectedData = true;
                MouseCapture = MouseCaptureType.Point;
                CursorType = CursorTypeOverride.Hidden;
                PreviousCommand = AsdexCommandType.StoredGlobalTempData;
                ProcessOnEnter = true;
                break;
            // Single final field at offset 5 on row 4; it processes on a preset slew or on Enter.
            case AsdexCommandType.DeleteTempDataPreset:
                mCommandLines =
                [
                    [new CommandString("TEMP DATA")],
                    [new CommandString("STORED GLOBAL TEMP DATA")],
                    [new CommandString("DELETE PRESET")],
                    [new CommandString("SET:"), new CommandEntry(4, columnOffset: 5, prefaceWithSpace: true)]
                ];
                MouseCapture = MouseCaptureType.TempDataPresets;
                DcbUnlocked = true;
                ProcessOnTempDataPresetSlew = true;
                PreviousCommand = AsdexCommandType.StoredGlobalTempData;
                ProcessOnEnter = true;
                break;
            // Confirmation: four literal rows for the question and choices, then the answer field
            // on row 7 at offset 10 ("(1 OR 2):" plus a space).
            case AsdexCommandType.ConfirmDeleteTempDataPreset:
                mCommandLines =
                [
                    [new CommandString("TEMP DATA")],
                    [new CommandString("STORED GLOBAL TEMP DATA")],
                    [new CommandString("DELETE PRESET")],
                    [new CommandString("DELETE?")],
                    [new CommandString("1 = NO")],
                    [new CommandString("2 = YES")],
                    [new CommandString("(1 OR 2):"), new CommandEntry(7, columnOffset: 10, prefaceWithSpace: true)]
                ];
                MouseCapture = MouseCaptureType.Point;
                CursorType = CursorTypeOverride.Hidden;
                TransferSelectedData = true;
                PreviousCommand = AsdexCommandType.StoredGlobalTempData;
                ProcessOnEnter = true;
                break;
            // Literal only, with a scope cursor and no mouse capture set.
            case AsdexCommandType.DefineClosedArea:
                mCommandLines =
                [
                    [new CommandString("TEMP DATA")],
                    [new CommandString("DEFINE CLOSED AREA")]
                ];
                PreviousCommand = AsdexCommandType.TempData;
                CursorType = CursorTypeOverride.Scope;
                break;
            case AsdexCommandType.DefineRestrictedArea:
                mCommandLines =
                [
                    [new CommandString("TEMP DATA")],
                    [new CommandString("DEFINE RESTRICTED AREA")]
                ];
                PreviousCommand = AsdexCommandType.TempData;
                CursorType = CursorTypeOverride.Scope;
                break;
            // Two text fields on rows 3 and 4, both labelled ">:"; Enter on the first moves focus
            // to the second.
            case AsdexCommandType.DefineTempText:
                mCommandLines =
                [
                    [new CommandString("TEMP DATA")],
                    [new CommandString("DEFINE TEXT")],
                    [new CommandString(">:"), new CommandEntry(3, columnOffset: 3, prefaceWithSpace: true, isFinalEntry: false)],
                    [new CommandString(">:"), new CommandEntry(4, columnOffset: 3, isActive: false, prefaceWithSpace: true)]
                ];
                PreviousCommand = AsdexCommandType.TempData;
                MouseCapture = MouseCaptureType.Point;
                CursorType = CursorTypeOverride.Hidden;
                ProcessOnEnter = true;
                break;
            case AsdexCommandType.DefineTempTextLocation:
                // This layout has no fields, so the caller's values are kept here, and Entries
                // returns them as given.
                mCachedEntries = entries;
                mCommandLines =
                [
                    [new CommandString("TEMP DATA")],
                    [new CommandString("DEFINE TEXT")]
                ];
                ProcessOnDisplaySlew = true;
                PreviousCommand = AsdexCommandType.TempData;
                break;
            case AsdexCommandType.HideTempData:
                mCommandLines =
                [
                    [new CommandString("TEMP DATA")],
                    [new CommandString("HIDE DATA")]
                ];
                PreviousCommand = AsdexCommandType.TempData;
                break;
            case AsdexCommandType.DeleteGlobalTempData:
                mCommandLines =
                [
                    [new CommandString("TEMP DATA")],
                    [new CommandString("DELETE GLOBAL")]
                ];
                PreviousCommand = AsdexCommandType.TempData;
                break;
            // Same rows as ChangeLeaderLengths, but without the override and with Point capture
            // and a hidden cursor.
            case AsdexCommandType.LeaderLength:
                mCommandLines =
                [
                    [new CommandString("LDR LNG")],
                    [new CommandEntry(2)]
                ];
                MouseCapture = MouseCaptureType.Point;
                CursorType = CursorTypeOverride.Hidden;
                ProcessOnEnter = true;
                break;
            case AsdexCommandType.DbArea:
                mCommandLines =
                [
                    [new CommandString("DB AREA")]
                ];
                DcbUnlocked = true;
                MouseCapture = MouseCaptureType.Dcb;
                break;
            // DefineTraitArea and DefineTraitAreaTraits show the same two rows and differ only in
            // flags: a scope cursor here, DCB capture and unlock there.
            case AsdexCommandType.DefineTraitArea:
                mCommandLines =
                [
                    [new CommandString("DB AREA")],
                    [new CommandString("DEFINE TRAIT AREA")]
                ];
                PreviousCommand = AsdexCommandType.DbArea;
                CursorType = CursorTypeOverride.Scope;
                break;
            case AsdexCommandType.DefineTraitAreaTraits:
                mCommandLines =
                [
                    [new CommandString("DB AREA")],
                    [new CommandString("DEFINE TRAIT AREA")]
                ];
                PreviousCommand = AsdexCommandType.DbArea;
                MouseCapture = MouseCaptureType.Dcb;
                DcbUnlocked = true;
                break;
            // The four DEFINE TRAIT AREA sub-prompts put their field on the row after the literals
            // (row 5 or row 4) and step back to DefineTraitAreaTraits.
            case AsdexCommandType.DefineTraitAreaDbCharSize:
                mCommandLines =
                [
                    [new CommandString("DB AREA")],
                    [new CommandString("DEFINE TRAIT AREA")],
                    [new CommandString("CHAR SIZE")],
                    [new CommandString("DATA BLOCK")],
                    [new CommandEntry(5)]
                ];
                PreviousCommand = AsdexCommandType.DefineTraitAreaTraits;
                MouseCapture = MouseCaptureType.Point;
                CursorType = CursorTypeOverride.Hidden;
                ProcessOnEnter = true;
                break;
            case AsdexCommandType.DefineTraitAreaDbBrightness:
                mCommandLines =
                [
                    [new CommandString("DB AREA")],
                    [new CommandString("DEFINE TRAIT AREA")],
                    [new CommandString("BRITE")],
                    [new CommandString("DATA BLOCK")],
                    [new CommandEntry(5)]
                ];
                PreviousCommand = AsdexCommandType.DefineTraitAreaTraits;
                MouseCapture = MouseCaptureType.Point;
                CursorType = CursorTypeOverride.Hidden;
                ProcessOnEnter = true;
                break;
            case AsdexCommandType.DefineTraitAreaLeaderLength:
                mCommandLines =
                [
                    [new CommandString("DB AREA")],
                    [new CommandString("DEFINE TRAIT AREA")],
                    [new CommandString("LDR LNG")],
                    [new CommandEntry(4)]
                ];
                PreviousCommand = AsdexCommandType.DefineTraitAreaTraits;
                MouseCapture = MouseCaptureType.Point;
                CursorType = CursorTypeOverride.Hidden;
                ProcessOnEnter = true;
                break;
            case AsdexCommandType.DefineTraitAreaLeaderDirection:
                mCommandLines =
                [
                    [new CommandString("DB AREA")],
                    [new CommandString("DEFINE TRAIT AREA")],
                    [new CommandString("LDR DIR")],
                    [new CommandEntry(4)]
                ];
                PreviousCommand = AsdexCommandType.DefineTraitAreaTraits;
                MouseCapture = MouseCaptureType.Point;
                CursorType = CursorTypeOverride.Hidden;
                ProcessOnEnter = true;
                break;
            case AsdexCommandType.DefineOffArea:
                mCommandLines =
                [
                    [new CommandString("DB AREA")],
                    [new CommandString("DEFINE OFF AREA")]
                ];
                PreviousCommand = AsdexCommandType.DbArea;
                CursorType = CursorTypeOverride.Scope;
                break;
            // Unlocks the DCB without setting a mouse capture, which keeps its default value.
            case AsdexCommandType.ModifyTraitArea:
                mCommandLines =
                [
                    [new CommandString("DB AREA")],
                    [new CommandString("MODIFY TRAIT AREA")]
                ];
                PreviousCommand = AsdexCommandType.DbArea;
                DcbUnlocked = true;
                break;
            case AsdexCommandType.ModifyTraitAreaTraits:
                mCommandLines =
                [
                    [new CommandString("DB AREA")],
                    [new CommandString("MODIFY TRAIT AREA")]
                ];
                PreviousCommand = AsdexCommandType.DbArea;
                MouseCapture = MouseCaptureType.Dcb;
                DcbUnlocked = true;
                break;
            // Mirror of the DEFINE TRAIT AREA sub-prompts, stepping back to ModifyTraitAreaTraits
            // instead.
            case AsdexCommandType.ModifyTraitAreaDbCharSize:
                mCommandLines =
                [
                    [new CommandString("DB AREA")],
                    [new CommandString("MODIFY TRAIT AREA")],
                    [new CommandString("CHAR SIZE")],
                    [new CommandString("DATA BLOCK")],
                    [new CommandEntry(5)]
                ];
                PreviousCommand = AsdexCommandType.ModifyTraitAreaTraits;
                MouseCapture = MouseCaptureType.Point;
                CursorType = CursorTypeOverride.Hidden;
                ProcessOnEnter = true;
                break;
            case AsdexCommandType.ModifyTraitAreaDbBrightness:
                mCommandLines =
                [
                    [new CommandString("DB AREA")],
                    [new CommandString("MODIFY TRAIT AREA")],
                    [new CommandString("BRITE")],
                    [new CommandString("DATA BLOCK")],
                    [new CommandEntry(5)]
                ];
                PreviousCommand = AsdexCommandType.ModifyTraitAreaTraits;
                MouseCapture = MouseCaptureType.Point;
                CursorType = CursorTypeOverride.Hidden;
                ProcessOnEnter = true;
                break;
            case AsdexCommandType.ModifyTraitAreaLeaderLength:
                mCommandLines =
                [
                    [new CommandString("DB AREA")],
                    [new CommandString("MODIFY TRAIT AREA")],
                    [new CommandString("LDR LNG")],
                    [new CommandEntry(4)]
                ];
                PreviousCommand = AsdexCommandType.ModifyTraitAreaTraits;
                MouseCapture = MouseCaptureType.Point;
                CursorType = CursorTypeOverride.Hidden;
                ProcessOnEnter = true;
                break;
            case AsdexCommandType.ModifyTraitAreaLeaderDirection:
                mCommandLines =
                [
                    [new CommandString("DB AREA")],
                    [new CommandString("MODIFY TRAIT AREA")],
                    [new CommandString("LDR DIR")],
                    [new CommandEntry(4)]
                ];
                MouseCapture = MouseCaptureType.Point;
                CursorType = CursorTypeOverride.Hidden;
                PreviousCommand = AsdexCommandType.ModifyTraitAreaTraits;
                ProcessOnEnter = true;
                break;
            // Same confirmation shape as ConfirmDeleteTempDataPreset but one row shorter, so the
            // answer field sits on row 5.
            case AsdexCommandType.DeleteAllDbAreas:
                mCommandLines =
                [
                    [new CommandString("DB AREA")],
                    [new CommandString("DELETE ALL AREAS?")],
                    [new CommandString("1 = NO")],
                    [new CommandString("2 = YES")],
                    [new CommandString("(1 OR 2):"), new CommandEntry(5, columnOffset: 10, prefaceWithSpace: true)]
                ];
                PreviousCommand = AsdexCommandType.DbArea;
                MouseCapture = MouseCaptureType.Point;
                CursorType = CursorTypeOverride.Hidden;
                ProcessOnEnter = true;
                break;
            case AsdexCommandType.DeleteOneDbArea:
                mCommandLines =
                [
                    [new CommandString("DB AREA")],
                    [new CommandString("DELETE ONE AREA")]
                ];
                PreviousCommand = AsdexCommandType.DbArea;
                break;
            case AsdexCommandType.DbEdit:
                mCommandLines =
                [
                    [new CommandString("DB EDIT")]
                ];
                DcbUnlocked = true;
                MouseCapture = MouseCaptureType.Dcb;
                break;
            // Single empty field on row 2; it processes on an icon slew or on Enter.
            case AsdexCommandType.InitiateControl:
                mCommandLines =
                [
                    [new CommandString("INIT CNTL")],
                    [new CommandEntry(2)]
                ];
                ProcessOnIconSlew = true;
                ProcessOnEnter = true;
                break;
            // Also processes on a coast list slew, unlike InitiateControl.
            case AsdexCommandType.TerminateTrack:
                mCommandLines =
                [
                    [new CommandString("TERM CNTL")],
                    [new CommandEntry(2)]
                ];
                ProcessOnIconSlew = true;
                ProcessOnCoastListSlew = true;
                ProcessOnEnter = true;
                break;
            // Prompt-only; it processes on an icon slew.
            case AsdexCommandType.SuspendTrack:
                mCommandLines =
                [
                    [new CommandString("TRK SUSP")]
                ];
                ProcessOnIconSlew = true;
                break;
            // Two literal rows only; ToLineStrings trims the trailing spaces in "X: " and "Y: ".
            case AsdexCommandType.CursorLocation:
                mCommandLines =
                [
                    [new CommandString("X: ")],
                    [new CommandString("Y: ")]
                ];
                break;
            // Any type without a case, None included, gets an empty layout with icon and temp data
            // slew processing and an unlocked DCB.
            default:
                mCommandLines = [];
                ProcessOnIconSlew = true;
                ProcessOnTempDataSlew = true;
                DcbUnlocked = true;
                break;
        }
    }

    /// <summary>
    /// Renders each row by concatenating its pieces; display true masks password fields. For
    /// example, ChangePin with "1234" in OLD PIN gives "OLD PIN: 1234" in plain mode and "OLD PIN:
    /// ****" for display. An empty layout yields an empty list.
    /// </summary>
    public List<string> ToLineStrings(bool display = false)
    {
        var results = new List<string>();

        foreach (var commandLine in mCommandLines)
        {
            var stringBuilder = new StringBuilder();
            foreach (var element in commandLine)
            {
                stringBuilder.Append(display ? element.ToDisplayString() : element.ToString());
            }

            // Trim drops trailing spaces in labels like "X: " and any padding at the row ends;
            // inner spacing is kept.
            results.Add(stringBuilder.ToString().Trim());
        }

        return results;
    }

    /// <summary>
    /// Returns true when the caller may cancel or step back from the command. None never allows
    /// that here. Without an active field, the last element of the last line decides, which for a
    /// prompt-only layout is a literal and so returns true, as does an empty layout.
    /// </summary>
    public bool HandleBackspace()
    {
        // None refuses backspace outright, before any field or the layout is consulted.
        if (Type == AsdexCommandType.None)
            return false;

        // With a field active, its own rule decides: removing a character reports false, and an
        // empty field reports true.
        if (ActiveEntry != null)
        {
            return ActiveEntry.HandleBackspace();
        }

        // No active field, so ask the last piece of the last row. An empty layout has no rows, and
        // the null path returns true.
        var last = mCommandLines.LastOrDefault();
        return last?.Last().HandleBackspace() ?? true;
    }

    /// <summary>
    /// None ignores forward delete; otherwise the key goes to the active field, if there is one.
    /// </summary>
    public void HandleDelete()
    {
        if (Type == AsdexCommandType.None)
            return;

        ActiveEntry?.HandleDelete();
    }

    /// <summary>
    /// Up moves focus back and Down moves it forward, without wrapping; Left and Right go to the
    /// active field's caret.
    /// </summary>
    public void HandleArrow(Key key)
    {
        if (key is Key.Up or Key.Down)
        {
            CycleActiveEntry(key == Key.Down);
            return;
        }

        ActiveEntry?.HandleArrow(key);
    }

    /// <summary>
    /// Wheel forward moves focus to the next field and backward to the previous one, with the same
    /// non-wrapping rule as the arrow keys.
    /// </summary>
    public void HandleMouseWheel(bool forward)
    {
        CycleActiveEntry(forward);
    }

    /// <summary>
    /// Typed characters go only to the active field; prompt-only layouts drop them.
    /// </summary>
    public void HandleTextEntry(char text)
    {
        ActiveEntry?.HandleTextEntry(text);
    }

    /// <summary>
    /// True means the field sequence is done. In ChangePin, Enter on OP INITS moves focus to OLD
    /// PIN and returns false, while Enter on CONFIRM NEW PIN returns true.
    /// </summary>
    public bool HandleEnter()
    {
        // Layouts without an active field are complete as soon as Enter arrives.
        if (ActiveEntry == null)
        {
            return true;
        }

        // On a non-final field, step forward and report not done, so each field needs its own
        // Enter.
        if (!ActiveEntry.HandleEnter())
        {
            CycleActiveEntry(true);
            return false;
        }

        return true;
    }

    /// <summary>
    /// Moves focus one step and stops at either end without wrapping. When no field is active, the
    /// first field is activated even if the direction is backward. A layout with no entries has
    /// nothing to move to.
    /// </summary>
    private void CycleActiveEntry(bool next)
    {
        // Fields only, in layout order, so the indices here match those SetEntry uses.
        var entries = mCommandLines.SelectMany(e => e).OfType<CommandEntry>().ToList();

        if (entries.Count == 0)
            return;

        // Nothing is focused yet, so activate the first field whatever the direction, leaving its
        // caret and reset flag as they are.
        if (ActiveEntry == null)
        {
            entries[0].IsActive = true;
            return;
        }

        // ActiveEntry is the first active field, so this is its position in the list.
        var idx = entries.IndexOf(ActiveEntry);

        if (next)
        {
            // At the last field, moving forward does nothing; moving back from the first field
            // likewise does nothing.
            if (idx < entries.Count - 1)
            {
                // The old field is cleared before the new one is set, because ActiveEntry returns
                // the first active field.
                ActiveEntry.IsActive = false;
                entries[idx + 1].IsActive = true;
                // ActiveEntry now resolves to the new field, so its caret goes to the end and the
                // next key replaces its text; the old field keeps its caret where it was.
                ActiveEntry.SendCursorToEnd();
            }
        }
        else
        {
            if (idx > 0)
            {
                // Here the order is required: if the earlier field were activated first,
                // ActiveEntry would return it, and this step would clear the wrong field.
                ActiveEntry.IsActive = false;
                entries[idx - 1].IsActive = true;
                ActiveEntry.SendCursorToEnd();
            }
        }
    }

    /// <summary>
    /// Writes text into the field at entryIndex, counted over fields only (for EditDatablockFields,
    /// 1 is BCN). Focus then moves to the following field, or stays on the last one. For example,
    /// SetEntry(1, "1234") fills BCN and focuses CAT with its caret at the end. An index outside
    /// the field count throws.
    /// </summary>
    public void SetEntry(int entryIndex, string text)
    {
        var entries = mCommandLines.SelectMany(e => e).OfType<CommandEntry>().ToList();

        entries[entryIndex].SetEntry(text);
        // Clear the current focus first so that exactly one field ends up active.
        if (ActiveEntry != null)
        {
            ActiveEntry.IsActive = false;
        }

        // The last field has no successor, so it takes focus itself.
        if (entryIndex == entries.Count - 1)
        {
            entries[entryIndex].IsActive = true;
        }
        else
        {
            entries[entryIndex + 1].IsActive = true;
        }

        // ActiveEntry is the field just activated, so its caret jumps to the end and its reset is
        // armed. The field that received the text keeps its old caret unless it is that same last
        // field.
        ActiveEntry.SendCursorToEnd();
    }
}
