namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Input;

/// <summary>
/// One element of the message composition area, shown as a single character.
/// </summary>
public abstract class InputElement
{
    protected InputElement(char character)
    {
        Character = character;
    }

    public char Character { get; }

    public override string ToString() => Character.ToString();
}
