/*
 * Keeps a tab's message lines as coloured inlines that the view binds to. One shared setter raises
 * change notification for the selection, the waiting-message flag and the command line. AddText
 * picks each line's colour from its message type. Derived tabs supply the header and the command
 * handling, and can clear the lines or copy them to the clipboard.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Avalonia.Controls.Documents;
using Avalonia.Media;
using Quamerio.Nas.Crc.Settings;
using Quamerio.Nas.Crc.Ui.Commands;
using Quamerio.Nas.Crc.Utils;

namespace Quamerio.Nas.Crc.Ui.ToolWindows.MessagesArea;

/// <summary>
/// A tab of the messages area: its lines, each coloured by its message type, and its command line.
/// </summary>
public abstract class BaseTabViewModel : INotifyPropertyChanged
{
    protected readonly GeneralSettings mGeneralSettings;
    private bool mIsSelected;
    private bool mHasMessageWaiting;
    private string mCommandLine = "";

    protected BaseTabViewModel(GeneralSettings generalSettings)
    {
        mGeneralSettings = generalSettings;
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    public abstract string HeaderText { get; }
    public virtual bool IsCloseable => false;
    public abstract IAsyncCommand<string> ProcessCommandLineCommand { get; }
    public ObservableCollection<Inline> Messages { get; } = [];
    public int FontSize => mGeneralSettings.MessagesAreaFontSize;

    public bool IsSelected
    {
        get => mIsSelected;
        set => SetProperty(ref mIsSelected, value);
    }

    public bool HasMessageWaiting
    {
        get => mHasMessageWaiting;
        set => SetProperty(ref mHasMessageWaiting, value);
    }

    public string CommandLine
    {
        get => mCommandLine;
        set => SetProperty(ref mCommandLine, value);
    }

    public void AddText(string text, MessageType type)
    {
        // Each line gets its own brush in the colour GetColor chooses for its type.
        Messages.Add(new Run(text) { Foreground = new SolidColorBrush(GetColor(type)) });
    }

    protected void ClearMessages() => Messages.Clear();

    /// <summary>
    /// An async void method: callers cannot await it, and the clipboard write may finish after it
    /// returns. Nothing is copied when no clipboard is available.
    /// </summary>
    protected async void CopyMessages()
    {
        var clipboard = Clipboard.Get();
        if (clipboard != null)
        {
            // Only Run inlines are copied; runs 'a' and 'b' become 'a', a newline, then 'b'.
            await clipboard.SetTextAsync(string.Join(Environment.NewLine, Messages.OfType<Run>().Select(r => r.Text)));
        }
    }

    /// <summary>
    /// Any type not listed falls through to cyan.
    /// </summary>
    private static Color GetColor(MessageType type) => type switch
    {
        MessageType.Server or MessageType.Info or MessageType.Echo or MessageType.Note => Colors.LightGray,
        MessageType.Error => Colors.Red,
        MessageType.IncomingPrivate or MessageType.IncomingRadioPrimary => Colors.White,
        MessageType.OutgoingPrivate or MessageType.OutgoingRadio => Color.FromRgb(0x7E, 0xB4, 0xEA),
        MessageType.IncomingRadioSecondary => Colors.Silver,
        MessageType.Atc => Colors.LightGreen,
        MessageType.Broadcast or MessageType.VnasBroadcast or MessageType.Wallop => Colors.Orange,
        MessageType.TextOverride or MessageType.AtisUpdate => Colors.Yellow,
        _ => Colors.Cyan
    };

    /// <summary>
    /// Also called directly for properties that have no backing field here.
    /// </summary>
    protected void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    private void SetProperty<T>(ref T field, T value, [CallerMemberName] string? propertyName = null)
    {
        // Equal values raise no notification, so setting the same value again leaves bindings
        // alone.
        if (EqualityComparer<T>.Default.Equals(field, value))
        {
            return;
        }

        field = value;
        OnPropertyChanged(propertyName);
    }
}
