/*
 * Edits general settings in a dialog bound to a GeneralSettingsViewModel. A key-capture box
 * records one physical key as the aircraft select key, and the user ID box accepts only digits
 * without spaces. Every key press first tunnels through the window handler, which offers it to the
 * view model before any child control sees it.
 */
using System.Diagnostics;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Ninject;
using System;
using System.Text.RegularExpressions;
using Serilog;

namespace Quamerio.Nas.Crc.Ui.Dialogs;

public partial class GeneralSettingsDialog : DialogWindow
{
    public GeneralSettingsDialog(GeneralSettingsViewModel viewModel)
    {
        InitializeComponent();

        AircraftSelectKey.AddHandler(KeyDownEvent, AircraftSelect_PreviewKeyDown, RoutingStrategies.Direct | RoutingStrategies.Bubble);
        UserIdTextBox.AddHandler(KeyDownEvent, NoSpaces_PreviewKeyDown, RoutingStrategies.Tunnel);
        UserIdTextBox.AddHandler(TextInputEvent, UserId_PreviewTextInput, RoutingStrategies.Tunnel);
        // The window's tunnel handler runs before the handlers above. Once the view model marks a
        // key handled, those handlers do not run, because they were added without
        // handledEventsToo.
        AddHandler(KeyDownEvent, Window_PreviewKeyDown, RoutingStrategies.Tunnel);

        DataContext = viewModel;
        Password.Text = viewModel.GeneralSettings.Password;

        AircraftSelectKey.Focusable = true;
        Focusable = true;
        UserIdTextBox.Focus();
    }

    private void AircraftSelect_PreviewKeyDown(object? sender, KeyEventArgs e)
    {
        if (sender is TextBox txt)
        {
            // Backspace, Delete or an unidentified key clears the binding to PhysicalKey.None
            // instead of recording it.
            if (e.PhysicalKey == PhysicalKey.None || e.PhysicalKey == PhysicalKey.Backspace || e.PhysicalKey == PhysicalKey.Delete)
            {
                txt.Text = "";
                ((GeneralSettingsViewModel)DataContext!).GeneralSettings.AircraftSelectKey = PhysicalKey.None;
                e.Handled = true;
                return;
            }
            
            Debug.WriteLine("PK: " + e.PhysicalKey);

            txt.Text = e.PhysicalKey.ToString();
            ((GeneralSettingsViewModel)DataContext!).GeneralSettings.AircraftSelectKey = e.PhysicalKey;
            e.Handled = true;
            // Moving focus to the window ends capture, so the next key press is not taken as a new
            // binding.
            Focus();
        }
    }

    private void PasswordBox_PasswordChanged(object? sender, TextChangedEventArgs e)
    {
        if (DataContext == null)
        {
            return;
        }

        ((GeneralSettingsViewModel)DataContext).GeneralSettings.Password = ((TextBox)sender!).Text!.Trim();
    }

    private void NoSpaces_PreviewKeyDown(object? sender, KeyEventArgs e)
    {
        if (e.Key == Key.Space)
        {
            e.Handled = true;
        }
    }

    private void UserId_PreviewTextInput(object? sender, TextInputEventArgs e)
    {
        var r = new Regex("[^0-9]+");
        // Blocks any input that contains a non-digit: "12a" matches on "a" and is rejected, while
        // "7" passes.
        e.Handled = r.IsMatch(e.Text!);
    }

    private void Window_PreviewKeyDown(object? sender, KeyEventArgs e)
    {
        if (DataContext == null)
        {
            return;
        }

        var pkeyValue = (int)e.PhysicalKey;
        if (((GeneralSettingsViewModel)DataContext).HandleKeyDown(pkeyValue))
        {
            e.Handled = true;
        }
    }
}
