/*
 * Carries the settings of a CrcMessageBox in and the user's choice back out; the derived flags
 * pick which buttons show and which is the default.
 */
using Quamerio.Nas.Crc.Ui.Controls;

namespace Quamerio.Nas.Crc.Ui.ViewModels;

/// <summary>
/// What a CrcMessageBox shows and, once closed, which button closed it.
/// </summary>
public class CrcMessageBoxViewModel
{
    public CrcMessageBoxType Type { get; init; }
    public string Caption { get; init; } = "";
    public string Message { get; init; } = "";
    public bool IsCancellable { get; init; }
    public bool IsSuppressable { get; init; }
    public bool DefaultYes { get; init; }

    public bool IsSuppressed { get; set; }
    /// <summary>
    /// Stays null until a button closes the box.
    /// </summary>
    public CrcMessageBoxResult? Result { get; set; }

    public bool IsConfirm => Type == CrcMessageBoxType.Confirm;
    /// <summary>
    /// True only for a Confirm box without DefaultYes.
    /// </summary>
    public bool DefaultNo => IsConfirm && !DefaultYes;
    public bool ShowOkButton => !IsConfirm;
}
