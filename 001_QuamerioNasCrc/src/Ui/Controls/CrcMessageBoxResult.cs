/*
 * Button outcomes a CrcMessageBox can report: Ok, Yes, No, Cancel.
 */
namespace Quamerio.Nas.Crc.Ui.Controls;

public enum CrcMessageBoxResult
{
    Ok,
    Yes,
    No,
    Cancel,
}
