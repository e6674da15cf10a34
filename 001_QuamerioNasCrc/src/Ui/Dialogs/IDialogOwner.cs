namespace Quamerio.Nas.Crc.Ui.Dialogs;

/// <summary>
/// A window that dialogs can be shown over.
/// </summary>
public interface IDialogOwner
{
}
