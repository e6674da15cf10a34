/*
 * A composition-area element that holds just one plain typed character.
 */
namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Input;

public class InputElementChar(char character) : InputElement(character);
