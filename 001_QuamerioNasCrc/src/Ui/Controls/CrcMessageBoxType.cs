/*
 * Kinds of CrcMessageBox: plain message, error, or confirmation prompt.
 */
namespace Quamerio.Nas.Crc.Ui.Controls;

public enum CrcMessageBoxType
{
    Message,
    Error,
    Confirm,
}
