/*
 * Holds the view logic for the flight plan editor. Tunnel-routed input filters on each field drop
 * disallowed characters before the text box receives them, and most of these filters also
 * upper-case the text they let through. Aircraft search keys are passed to the view model, and a
 * flag shared between the key-down and lost-focus handlers stops a handled select key from also
 * running the lost-focus search. The control registers with EventBus in its constructor and
 * unregisters in Dispose.
 */
using System;
using System.Text.RegularExpressions;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Quamerio.Nas.Crc.Events;

namespace Quamerio.Nas.Crc.Ui.ToolWindows.FlightPlanEditor;

/// <summary>
/// Window used to edit flight plans.
/// </summary>
public partial class FlightPlanEditorContent : UserControl, IDisposable
{
    private bool mIsDisposed;
    /// <summary>
    /// Set when the select key was handled, so the focus change that follows does not also run the
    /// lost-focus search; it is cleared on the next lost-focus.
    /// </summary>
    private bool mSuppressLostFocusEvent = false;

    /// <summary>
    /// Throws if DataContext is null or not a FlightPlanEditorViewModel.
    /// </summary>
    private FlightPlanEditorViewModel ViewModel => (FlightPlanEditorViewModel)DataContext!;

    /// <summary>
    /// Creates a new <see cref="FlightPlanEditorContent"/>.
    /// </summary>
    public FlightPlanEditorContent(FlightPlanEditorViewModel viewModel)
    {
        InitializeComponent(true);

        // Tunnel routing makes these handlers run before the text boxes handle the event, so
        // marking an input handled rejects it.
        AircraftSearch.AddHandler(KeyDownEvent, AircraftSearch_PreviewKeyDown, RoutingStrategies.Tunnel);
        AircraftSearch.AddHandler(TextInputEvent, AircraftSearch_PreviewTextInput, RoutingStrategies.Tunnel);
        TypeCode.AddHandler(TextInputEvent, TypeCode_PreviewTextInput, RoutingStrategies.Tunnel);
        EquipmentSuffix.AddHandler(TextInputEvent, EquipmentSuffix_PreviewTextInput, RoutingStrategies.Tunnel);
        Departure.AddHandler(TextInputEvent, Airport_PreviewTextInput, RoutingStrategies.Tunnel);
        Destination.AddHandler(TextInputEvent, Airport_PreviewTextInput, RoutingStrategies.Tunnel);
        Speed.AddHandler(TextInputEvent, Speed_PreviewTextInput, RoutingStrategies.Tunnel);
        Altitude.AddHandler(TextInputEvent, Altitude_PreviewTextInput, RoutingStrategies.Tunnel);
        Route.AddHandler(TextInputEvent, Route_PreviewTextInput, RoutingStrategies.Tunnel);
        Remarks.AddHandler(TextInputEvent, Remarks_PreviewTextInput, RoutingStrategies.Tunnel);

        DataContext = viewModel;

        EventBus.Register(this);
    }

    /// <summary>
    /// Focuses the aircraft search field when the event is received.
    /// </summary>
    public void HandleEvent(FlightPlanLookupRequested a)
    {
        AircraftSearch.Focus();
    }

    private async void AircraftSearch_PreviewKeyDown(object? sender, KeyEventArgs e)
    {
        if (e.Key == Key.Enter)
        {
            e.Handled = true;
            return;
        }
        
        // When the select key is Tab, a modified press such as Shift+Tab skips the view model, so
        // it keeps its default behaviour.
        if (e.PhysicalKey == ViewModel.AircraftSelectKey && (ViewModel.AircraftSelectKey != PhysicalKey.Tab || e.KeyModifiers == KeyModifiers.None) && await ViewModel.HandleAircraftSelectKey())
        {
            e.Handled = true;
            mSuppressLostFocusEvent = true;
        }
    }

    private async void AircraftSearch_LostFocus(object? sender, RoutedEventArgs e)
    {
        if (mSuppressLostFocusEvent)
        {
            mSuppressLostFocusEvent = false;
            return;
        }

        await ViewModel.HandleSearchLostFocus();
    }
    
    private void AircraftSearch_PreviewTextInput(object? sender, TextInputEventArgs e)
    {
        e.Text = e.Text.ToUpper();
        // Marks the input handled, rejecting all of it, if any character is outside letters,
        // digits and hyphen. For example, "ab" becomes "AB" and is accepted, while "a_" is
        // rejected.
        e.Handled = Regex.IsMatch(e.Text.ToUpper(), @"[^A-Z0-9\-]+");
    }

    private void Window_PreviewKeyDown(object? sender, KeyEventArgs e)
    {
        if (e.KeyModifiers.HasFlag(KeyModifiers.Control) && e.Key == Key.F)
        {
            // Send request to focus this window
            EventBus.Publish(this, FlightPlanLookupRequested.Instance);
            // Focuses the field directly as well as publishing the request.
            AircraftSearch.Focus();
            e.Handled = true;
        }

        // Also allow exiting with Escape
        if (e.Key == Key.Escape)
        {
            e.Handled = true;
            ((Window)TopLevel.GetTopLevel(this)!).Close();
        }
    }
    
    private void TypeCode_PreviewTextInput(object? sender, TextInputEventArgs e)
    {
        e.Text = e.Text.ToUpper();
        e.Handled = Regex.IsMatch(e.Text.ToUpper(), @"[^A-Z0-9]+");
    }
    
    private void EquipmentSuffix_PreviewTextInput(object? sender, TextInputEventArgs e)
    {
        e.Text = e.Text.ToUpper();
        e.Handled = Regex.IsMatch(e.Text.ToUpper(), @"[^A-Z]+");
    }

    private void Airport_PreviewTextInput(object? sender, TextInputEventArgs e)
    {
        e.Text = e.Text.ToUpper();
        e.Handled = Regex.IsMatch(e.Text.ToUpper(), @"[^A-Z0-9]+");
    }
    
    private void Speed_PreviewTextInput(object? sender, TextInputEventArgs e)
    {
        // Only digits pass, so this filter does not upper-case the text.
        e.Handled = Regex.IsMatch(e.Text.ToUpper(), @"[^0-9]+");
    }
    
    private void Altitude_PreviewTextInput(object? sender, TextInputEventArgs e)
    {
        e.Text = e.Text.ToUpper();
        // Allows digits, slash and only the letters B, V, F, R, O, T, P and A.
        e.Handled = Regex.IsMatch(e.Text.ToUpper(), @"[^0-9BVFROTPA/]+");
    }
    
    private void Route_PreviewTextInput(object? sender, TextInputEventArgs e)
    {
        e.Text = e.Text.ToUpper();
        // Allows letters, digits, period, slash, plus and space.
        e.Handled = Regex.IsMatch(e.Text.ToUpper(), @"[^A-Z0-9\./\+ ]+");
    }

    private void Remarks_PreviewTextInput(object? sender, TextInputEventArgs e)
    {
        // Prohibit colons since they break the fpt
        e.Handled = e.Text.Contains(':');
    }

    protected virtual void Dispose(bool disposing)
    {
        // The flag makes repeated Dispose calls unregister only once.
        if (!mIsDisposed)
        {
            if (disposing)
            {
                EventBus.Unregister(this);
            }

            mIsDisposed = true;
        }
    }

    public void Dispose()
    {
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }
}
