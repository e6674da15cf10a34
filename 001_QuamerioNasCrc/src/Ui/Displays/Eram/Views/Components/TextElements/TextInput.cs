/*
 * Draws a bordered single-line field that shows a value read through a getter and lets the user
 * edit it. Picking the field starts editing. Key presses add printable characters to a buffer, and
 * key downs handle Backspace, Enter and Escape. Enter passes the buffer to the validator; only
 * when it passes does the setter get the new text. Every Calculate pass rebuilds the shown text
 * from the buffer or the getter, and shows the INVALID label only after a failed Enter.
 */
using Avalonia.Input;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Styles;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components.Attributes;
using Quamerio.Nas.Crc.Utils;
using Quamerio.Nas.Render.Engine;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components.TextElements;

public class TextInput : Row
{
    private const int BORDER_WIDTH = 1;
    private const int X_PADDING = 2;
    private const int Y_PADDING = 3;

    private readonly int mCharLength;

    private readonly Text mText;
    private readonly Style mStyle;

    private readonly Text mErrorText;

    private readonly Func<string> mGetText;
    private readonly Func<string, bool> mValidate;
    private readonly Action<string> mSetText;

    public bool IsEditing { get; private set; }

    private string mEditingText = "";
    private bool mIsInvalid;

    public TextInput(int charLength, Style style, Style borderStyle, Style errorStyle, Func<string> getText,
        Func<string, bool> validate, Action<string> setText)
    {
        mCharLength = charLength;

        VerticalAlignment = VerticalAlignment.Center;

        Gap = X_PADDING;

        mGetText = getText;
        mValidate = validate;
        mSetText = setText;

        var borderNode = new Row
        {
            Border = new Border(BORDER_WIDTH, borderStyle),
            MinWidth = new HorizontalMeasurement(mCharLength, style, X_PADDING * 2),
            MinHeight = new VerticalMeasurement(1f, style, default, Y_PADDING * 2)
        };
        
        Children.Add(borderNode);

        mStyle = style;
        mText = new Text(mGetText(), mStyle)
        {
            Position = Position.Absolute,
            AbsoluteVerticalAlignment = VerticalAlignment.Center,
            Margin = new Margin(0, X_PADDING)
        };
        borderNode.Children.Add(mText);
        
        mErrorText = new Text("INVALID", errorStyle);
        Children.Add(mErrorText);

        PickAction = _ => HandlePick();
    }

    public override void Calculate(DisplayEngine engine)
    {
        // The shown text is rebuilt on every pass. While not editing, any outside change to the
        // value shows up on the next Calculate.
        mText.SetText(IsEditing ? mEditingText : mGetText(), mStyle);

        mErrorText.Visibility = mIsInvalid ? Visibility.Visible : Visibility.Hidden;
        
        base.Calculate(engine);
    }

    private void HandlePick()
    {
        IsEditing = true;
    }

    public void CancelEdit()
    {
        mEditingText = "";
        IsEditing = false;
        mIsInvalid = false;
    }
    
    /// <summary>
    /// While editing, this returns true for every key, including keys it does nothing with, so no
    /// key reaches other handlers.
    /// </summary>
    public bool HandleKeyDown(KeyEventArgs e)
    {
        if (!IsEditing)
        {
            return false;
        }
        
        switch (e.Key)
        {
            case Key.Back:
            {
                if (mEditingText.Length > 0)
                {
                    // Backspace removes the last character and does not clear a shown invalid
                    // state.
                    mEditingText = mEditingText[..^1];
                }

                break;
            }
            case Key.Enter:
            {
                if (mValidate(mEditingText))
                {
                    mSetText(mEditingText);
                    mEditingText = "";
                    IsEditing = false;
                    mIsInvalid = false;
                }
                else
                {
                    // On a failed Enter the buffer is kept, so the user can correct it.
                    mIsInvalid = true;
                }

                break;
            }
            case Key.Escape:
            {
                CancelEdit();
                break;
            }
        }

        return true;
    }

    public bool HandleKeyPress(TextInputEventArgs e)
    {
        if (!IsEditing)
        {
            return false;
        }

        // Only characters from space to tilde are accepted, and only while the buffer is shorter
        // than mCharLength. Example: with charLength 3 and buffer "AB", typing 'c' gives "ABC",
        // and later characters are ignored.
        if (e.KeyChar() >= ' ' && e.KeyChar() <= '~' && mEditingText.Length < mCharLength)
        {
            mEditingText += e.KeyChar().ToString().ToUpper();
        }

        return true;
    }
}
