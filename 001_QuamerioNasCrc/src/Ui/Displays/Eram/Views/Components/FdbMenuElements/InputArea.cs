/*
 * A bordered one-line text entry for the flight data block menu that shows the typed value
 * followed by an underscore cursor. HandleKeyPress filters and uppercases typed characters, maps a
 * few keys to ERAM symbols and handles backspace, playing the error sound on overflow or on
 * backspace over an empty value. HandleKeyDown hands the current value to the enter callback when
 * Enter is pressed.
 */
using Avalonia.Input;
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Styles;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components.Attributes;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components.TextElements;
using Quamerio.Nas.Crc.Ui.Sounds;
using Quamerio.Nas.Crc.Utils;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components.FdbMenuElements;

public class InputArea : Row
{
    private const int BORDER_WIDTH = 1;
    private const char CURSOR = '_';
    private readonly ISoundManager mSoundManager;
    private readonly int mMaxLength;
    private readonly Action<string> mOnEnter;
    private readonly Style mStyle;
    private readonly Text mText;
    public string Value { get; private set; } = "";

    public InputArea(int maxLength, Action<string> onEnter, IStyleManager styles, ISoundManager soundManager)
    {
        mMaxLength = maxLength;
        mOnEnter = onEnter;
        mSoundManager = soundManager;
        WidthGrow = 1;
        // A negative top margin equal to BORDER_WIDTH, as the other menu rows use.
        Margin = new Margin(-1, 0, 0, 0);
        Border = new Border(BORDER_WIDTH, styles.FdbMenuOutlines);
        mStyle = styles.FdbMenuCurrentValue;
        // The text starts as just the cursor and leaves half a character width of space on its
        // left.
        mText = new Text($"{Value}{CURSOR}", mStyle)
        {
            WidthGrow = 1,
            Margin = new Margin(0, 0, 0, .5, mStyle)
        };
        Children.Add(mText);
    }

    /// <summary>
    /// Keeps Value and the displayed text, which has the cursor appended, in step; it does not
    /// check mMaxLength.
    /// </summary>
    public void SetValue(string value)
    {
        Value = value;
        mText.SetText(value + CURSOR, mStyle);
    }

    public void HandleKeyPress(TextInputEventArgs e)
    {
        var charToAdd = ' ';

        // Letters are uppercased; digits, the listed punctuation and space pass as typed.
        if (char.ToUpper(e.KeyChar()) is >= 'A' and <= 'Z' ||
            e.KeyChar() is >= '0' and <= '9' ||
            e.KeyChar() is >= '0' and <= '9' ||
            e.KeyChar() is '-' or '+' or '=' or '*' or '/' or '_' or ';' or '.' or ',' or ' ')
        {
            charToAdd = char.ToUpper(e.KeyChar());
        }
        else if (e.KeyChar() == '[')
        {
            charToAdd = EramChar.ARTCC_BOUNDARY_LEFT.ToChar();
        }
        else if (e.KeyChar() == ']')
        {
            charToAdd = EramChar.ARTCC_BOUNDARY_RIGHT.ToChar();
        }
        else if (e.KeyChar() == '~')
        {
            charToAdd = EramChar.SECTOR_SYMBOL_1.ToChar();
        }
        else if (e.KeyChar() == '\b')
        {
            HandleBackspace();
            return;
        }
        else
        {
            return;
        }

        // The limit is checked before adding, so with mMaxLength 3 a fourth character is refused
        // with the error sound.
        if (Value.Length >= mMaxLength)
        {
            mSoundManager.Play(SoundEvent.Error);
            return;
        }

        SetValue(Value + charToAdd);
    }

    /**
         * Returns whether the event was handled
         */
    public bool HandleKeyDown(KeyEventArgs e)
    {
        if (e.Key == Key.Enter)
        {
            // Value is passed as is and is not cleared here.
            mOnEnter.Invoke(Value);
            return true;
        }

        return false;
    }

    private void HandleBackspace()
    {
        if (Value.Length == 0)
        {
            mSoundManager.Play(SoundEvent.Error);
            return;
        }

        // Drops the last character; an empty value plays the error sound instead.
        SetValue(Value[..^1]);
    }
}
