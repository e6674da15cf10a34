/*
 * Edits a command made of lines of elements, where fixed CommandString text and editable
 * CommandEntry fields sit side by side. Typed text and arrow keys go to whichever entry is active.
 * Up, Down, the wheel and Enter on a non-final entry move the active entry through all entries in
 * line order. HandleBackspace and HandleEnter return true when the caller should close the
 * command. ToLineStrings turns the current state into one trimmed string per line and masks
 * password entries when display text is asked for.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Avalonia.Input;

namespace Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Input.Commands;

public partial class SaabSaidCommand
{
    /// <summary>
    /// Example: CommandString "RNG" followed by an entry "40" with a leading space gives "RNG 40";
    /// with display true, a password entry "abc" shows as "***", and CommandString falls back to
    /// its plain text.
    /// </summary>
    public List<string> ToLineStrings(bool display = false)
    {
        List<string> lines = [];
        foreach (List<ICommandElement> line in mCommandLines)
        {
            StringBuilder sb = new();
            foreach (ICommandElement element in line)
            {
                sb.Append(display ? element.ToDisplayString() : element.ToString());
            }

            lines.Add(sb.ToString().Trim());
        }

        return lines;
    }

    /// <summary>
    /// With no active entry, the last element of the last line handles it, which needs at least one
    /// line holding an element; a CommandString there uses the interface default and returns true.
    /// </summary>
    public bool HandleBackspace()
    {
        if (Type == SaabSaidCommandType.None)
        {
            return false;
        }

        return ActiveEntry != null
            ? ActiveEntry.HandleBackspace()
            : mCommandLines[^1][^1].HandleBackspace();
    }

    /// <summary>
    /// Nothing happens for a None command or when no entry is active.
    /// </summary>
    public void HandleDelete()
    {
        if (Type == SaabSaidCommandType.None)
        {
            return;
        }

        ActiveEntry?.HandleDelete();
    }

    /// <summary>
    /// Down steps forward and Up steps back through the entries; Left and Right move the cursor
    /// inside the active entry, and it ignores other keys.
    /// </summary>
    public void HandleArrow(Key key)
    {
        if (key is Key.Down or Key.Up)
        {
            CycleActiveEntry(key == Key.Down);
        }
        else
        {
            ActiveEntry?.HandleArrow(key);
        }
    }

    public void HandleMouseWheel(bool forward)
    {
        CycleActiveEntry(forward);
    }

    public void HandleTextEntry(char text)
    {
        ActiveEntry?.HandleTextEntry(text);
    }

    // Returns true if the command should be closed.
    public bool HandleEnter()
    {
        // Shouldn't get called if we don't have an active entry, but handle just in case.
        if (ActiveEntry == null)
        {
            return true;
        }

        bool enterHandled = ActiveEntry.HandleEnter();

        // If the active entry is last in order but not final, cycling finds no next entry, nothing
        // changes and the command stays open.
        if (!enterHandled)
        {
            CycleActiveEntry(true);
            return false;
        }

        // This was the last entry, so return the command to whatever requested it.
        return true;
    }

    /// <summary>
    /// Entries are gathered across all lines in order. With none active, the first one becomes
    /// active whatever the direction. At either end the call does nothing, so there is no
    /// wrap-around. SendCursorToEnd also turns reset on for its entry, so the next typed character
    /// replaces that text.
    /// </summary>
    private void CycleActiveEntry(bool next)
    {
        List<CommandEntry> commandEntries = mCommandLines.SelectMany(e => e).OfType<CommandEntry>().ToList();
        // A command with no entries at all has nothing to move to.
        if (commandEntries.Count == 0)
        {
            return;
        }

        if (ActiveEntry == null)
        {
            commandEntries[0].IsActive = true;
            return;
        }

        int activeIndex = commandEntries.IndexOf(ActiveEntry);
        if (next)
        {
            if (activeIndex < commandEntries.Count - 1)
            {
                ActiveEntry.IsActive = false;
                commandEntries[activeIndex + 1].IsActive = true;
                ActiveEntry.SendCursorToEnd();
            }
        }
        else
        {
            if (activeIndex > 0)
            {
                ActiveEntry.IsActive = false;
                commandEntries[activeIndex - 1].IsActive = true;
                ActiveEntry.SendCursorToEnd();
            }
        }
    }

    /// <summary>
    /// The index counts entries across all lines, and an index out of range throws from the list
    /// indexer. With three entries, SetEntry(0, "X") fills the first and activates the second,
    /// while SetEntry(2, "X") fills the last and keeps it active.
    /// </summary>
    public void SetEntry(int entryIndex, string text)
    {
        List<CommandEntry> commandEntries = mCommandLines.SelectMany(e => e).OfType<CommandEntry>().ToList();
        commandEntries[entryIndex].SetEntry(text);
        if (ActiveEntry != null)
        {
            ActiveEntry.IsActive = false;
        }

        if (entryIndex == commandEntries.Count - 1)
        {
            // The given entry is the last one, leave it as active.
            commandEntries[entryIndex].IsActive = true;
        }
        else
        {
            commandEntries[entryIndex + 1].IsActive = true;
        }

        ActiveEntry!.SendCursorToEnd();
    }

    /// <summary>
    /// Default members let an element implement only what it needs: the plain text is empty, the
    /// display text repeats the plain text and backspace returns true. The new ToString hides
    /// object.ToString, so calls through the interface bind here, and the classes' public ToString
    /// overrides implement it.
    /// </summary>
    private interface ICommandElement
    {
        new string ToString()
        {
            return "";
        }

        string ToDisplayString()
        {
            return ToString();
        }

        bool HandleBackspace()
        {
            return true;
        }
    }

    /// <summary>
    /// Fixed text that cannot be edited; backspace on it returns true through the interface
    /// default.
    /// </summary>
    private sealed class CommandString(string str) : ICommandElement
    {
        public override string ToString()
        {
            return str;
        }
    }

    /// <summary>
    /// mLine and mColumnOffset let GetCursorPosition report an absolute line and column, and
    /// mIsReset makes the next typed character replace the whole text.
    /// </summary>
    private sealed class CommandEntry : ICommandElement
    {
        private readonly int mLine;
        private readonly int mColumnOffset;
        private readonly bool mPrefaceWithSpace;
        private readonly bool mIsFinalEntry;
        private readonly bool mIsPassword;

        private string mEntry;
        private int mCursorPosition;
        private bool mIsReset;

        /// <summary>
        /// The cursor starts after the initial text, and reset starts on unless
        /// overrideInitialReset is set, so by default typing replaces prefilled text.
        /// </summary>
        public CommandEntry(int line, string entry = "", int columnOffset = 0, bool isActive = true,
            bool prefaceWithSpace = false, bool isFinalEntry = true, bool overrideInitialReset = false,
            bool isPassword = false)
        {
            mLine = line;
            mColumnOffset = columnOffset;
            mPrefaceWithSpace = prefaceWithSpace;
            mIsFinalEntry = isFinalEntry;
            mIsPassword = isPassword;
            mEntry = entry;
            mCursorPosition = entry.Length;
            mIsReset = !overrideInitialReset;
            IsActive = isActive;
        }

        public bool IsActive { get; set; }

        public override string ToString()
        {
            return mPrefaceWithSpace ? $" {mEntry}" : mEntry;
        }

        /// <summary>
        /// Password text is masked with one star per character, which keeps its length, and the
        /// optional leading space is kept.
        /// </summary>
        public string ToDisplayString()
        {
            string entry = mIsPassword ? new('*', mEntry.Length) : mEntry;
            return mPrefaceWithSpace ? $" {entry}" : entry;
        }

        /// <summary>
        /// For example, column offset 4 with the cursor after two characters reports column 6.
        /// </summary>
        public (int line, int column) GetCursorPosition()
        {
            return (mLine, mColumnOffset + mCursorPosition);
        }

        public void SendCursorToEnd()
        {
            mCursorPosition = mEntry.Length;
            mIsReset = true;
        }

        /// <summary>
        /// Example: entry "12" with reset on becomes "5" after typing 5; with reset off and the
        /// cursor at 1 it becomes "152".
        /// </summary>
        public void HandleTextEntry(char text)
        {
            if (mIsReset)
            {
                mEntry = "";
                mCursorPosition = 0;
            }

            mEntry = mEntry.Insert(mCursorPosition, text.ToString());
            mCursorPosition += 1;
            mIsReset = false;
        }

        // Returns true if the command should be closed.
        public bool HandleBackspace()
        {
            if (string.IsNullOrEmpty(mEntry))
            {
                return true;
            }

            if (mCursorPosition == 0)
            {
                return false;
            }

            mIsReset = false;
            mEntry = mEntry.Remove(mCursorPosition - 1, 1);
            mCursorPosition -= 1;
            return mLine == 0 && mColumnOffset == 0;
        }

        /// <summary>
        /// Removes the character after the cursor and leaves the cursor and reset flag as they are;
        /// at the end of the text it does nothing.
        /// </summary>
        public void HandleDelete()
        {
            if (string.IsNullOrEmpty(mEntry))
            {
                return;
            }

            if (mCursorPosition >= mEntry.Length)
            {
                return;
            }

            mEntry = mEntry.Remove(mCursorPosition, 1);
        }

        /// <summary>
        /// Keeps the cursor between 0 and the text length; the reset flag is untouched, so while
        /// reset is on, typing after an arrow still replaces the text.
        /// </summary>
        public void HandleArrow(Key key)
        {
            switch (key)
            {
                case Key.Left:
                    mCursorPosition = Math.Max(mCursorPosition - 1, 0);
                    break;
                case Key.Right:
                    mCursorPosition = Math.Min(mCursorPosition + 1, mEntry.Length);
                    break;
            }
        }

        // Returns true if the enter press should be handled by the command. If false is returned, the command should
        // try to pass the input to the next active entry in its command line list.
        public bool HandleEnter()
        {
            // Only process the enter if if this is the last entry. Otherwise pass it along so we can cycle the active
            // input.
            return mIsFinalEntry;
        }

        /// <summary>
        /// Replaces the text only; the cursor and reset flag are left for the caller to set.
        /// </summary>
        public void SetEntry(string text)
        {
            mEntry = text;
        }
    }
}
